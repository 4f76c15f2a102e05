namespace PribeTia.ControlService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="EngineConfiguration", Namespace="net.pipe://PribeTia/ControlService/")]
    public class EngineConfiguration : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {

        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AdminAuthenticationField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int AdminPortNumberField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdsBaseApiUrlField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdsDbPasswordField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdsDbUserNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool AllowNonLocalAdminRequestsField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ApiEndpointBaseAddressField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.Guid> ApiKeyField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ApiSubInstanceField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ApiVersionField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PribeTiaDirectoryField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TorrivelDsnNameField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DataDirectoryField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool EnableOrderProcessingField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool EnableStepThroughConfirmationField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool Log4NetDebugField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool LogExceptionsField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string OrderQueryField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool PauseOrderProcessingField;

        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool UseAdsApiField;

        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AdminAuthentication {
            get {
                return this.AdminAuthenticationField;
            }
            set {
                if ((this.AdminAuthenticationField.Equals(value) != true)) {
                    this.AdminAuthenticationField = value;
                    this.RaisePropertyChanged("AdminAuthentication");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public int AdminPortNumber {
            get {
                return this.AdminPortNumberField;
            }
            set {
                if ((this.AdminPortNumberField.Equals(value) != true)) {
                    this.AdminPortNumberField = value;
                    this.RaisePropertyChanged("AdminPortNumber");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdsBaseApiUrl {
            get {
                return this.AdsBaseApiUrlField;
            }
            set {
                if ((object.ReferenceEquals(this.AdsBaseApiUrlField, value) != true)) {
                    this.AdsBaseApiUrlField = value;
                    this.RaisePropertyChanged("AdsBaseApiUrl");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdsDbPassword {
            get {
                return this.AdsDbPasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.AdsDbPasswordField, value) != true)) {
                    this.AdsDbPasswordField = value;
                    this.RaisePropertyChanged("AdsDbPassword");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdsDbUserName {
            get {
                return this.AdsDbUserNameField;
            }
            set {
                if ((object.ReferenceEquals(this.AdsDbUserNameField, value) != true)) {
                    this.AdsDbUserNameField = value;
                    this.RaisePropertyChanged("AdsDbUserName");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AllowNonLocalAdminRequests {
            get {
                return this.AllowNonLocalAdminRequestsField;
            }
            set {
                if ((this.AllowNonLocalAdminRequestsField.Equals(value) != true)) {
                    this.AllowNonLocalAdminRequestsField = value;
                    this.RaisePropertyChanged("AllowNonLocalAdminRequests");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ApiEndpointBaseAddress {
            get {
                return this.ApiEndpointBaseAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.ApiEndpointBaseAddressField, value) != true)) {
                    this.ApiEndpointBaseAddressField = value;
                    this.RaisePropertyChanged("ApiEndpointBaseAddress");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> ApiKey {
            get {
                return this.ApiKeyField;
            }
            set {
                if ((this.ApiKeyField.Equals(value) != true)) {
                    this.ApiKeyField = value;
                    this.RaisePropertyChanged("ApiKey");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ApiSubInstance {
            get {
                return this.ApiSubInstanceField;
            }
            set {
                if ((object.ReferenceEquals(this.ApiSubInstanceField, value) != true)) {
                    this.ApiSubInstanceField = value;
                    this.RaisePropertyChanged("ApiSubInstance");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string ApiVersion {
            get {
                return this.ApiVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.ApiVersionField, value) != true)) {
                    this.ApiVersionField = value;
                    this.RaisePropertyChanged("ApiVersion");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PribeTiaDirectory {
            get {
                return this.PribeTiaDirectoryField;
            }
            set {
                if ((object.ReferenceEquals(this.PribeTiaDirectoryField, value) != true)) {
                    this.PribeTiaDirectoryField = value;
                    this.RaisePropertyChanged("PribeTiaDirectory");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TorrivelDsnName {
            get {
                return this.TorrivelDsnNameField;
            }
            set {
                if ((object.ReferenceEquals(this.TorrivelDsnNameField, value) != true)) {
                    this.TorrivelDsnNameField = value;
                    this.RaisePropertyChanged("TorrivelDsnName");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DataDirectory {
            get {
                return this.DataDirectoryField;
            }
            set {
                if ((object.ReferenceEquals(this.DataDirectoryField, value) != true)) {
                    this.DataDirectoryField = value;
                    this.RaisePropertyChanged("DataDirectory");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableOrderProcessing {
            get {
                return this.EnableOrderProcessingField;
            }
            set {
                if ((this.EnableOrderProcessingField.Equals(value) != true)) {
                    this.EnableOrderProcessingField = value;
                    this.RaisePropertyChanged("EnableOrderProcessing");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool EnableStepThroughConfirmation {
            get {
                return this.EnableStepThroughConfirmationField;
            }
            set {
                if ((this.EnableStepThroughConfirmationField.Equals(value) != true)) {
                    this.EnableStepThroughConfirmationField = value;
                    this.RaisePropertyChanged("EnableStepThroughConfirmation");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Log4NetDebug {
            get {
                return this.Log4NetDebugField;
            }
            set {
                if ((this.Log4NetDebugField.Equals(value) != true)) {
                    this.Log4NetDebugField = value;
                    this.RaisePropertyChanged("Log4NetDebug");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool LogExceptions {
            get {
                return this.LogExceptionsField;
            }
            set {
                if ((this.LogExceptionsField.Equals(value) != true)) {
                    this.LogExceptionsField = value;
                    this.RaisePropertyChanged("LogExceptions");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OrderQuery {
            get {
                return this.OrderQueryField;
            }
            set {
                if ((object.ReferenceEquals(this.OrderQueryField, value) != true)) {
                    this.OrderQueryField = value;
                    this.RaisePropertyChanged("OrderQuery");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool PauseOrderProcessing {
            get {
                return this.PauseOrderProcessingField;
            }
            set {
                if ((this.PauseOrderProcessingField.Equals(value) != true)) {
                    this.PauseOrderProcessingField = value;
                    this.RaisePropertyChanged("PauseOrderProcessing");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool UseAdsApi {
            get {
                return this.UseAdsApiField;
            }
            set {
                if ((this.UseAdsApiField.Equals(value) != true)) {
                    this.UseAdsApiField = value;
                    this.RaisePropertyChanged("UseAdsApi");
                }
            }
        }

        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
