/*
 * Common base for request objects, giving a no-op Validate that subclasses override, a JSON
 * factory, and a factory that wraps a delegate producing the response.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SysaRio.Api.ServiceModel.Channels {
  [DataContract(Name = "Request")]
  public class BasicRequest : IValidatableObject {
    internal const string XmlNamespaceRoot = "http://sysario.telmenix.com/";
    internal const string ApiXmlNamespaceRoot = XmlNamespaceRoot + "api/";

    protected BasicRequest() {}

    /// <summary>
    /// Left out of the data contract because it has no DataMember attribute.
    /// </summary>
    public Func<IBasicResponse> ProcessRequest { get; set; }

    public static  BasicRequest Create(Func<IBasicResponse> processRequest) {
      var result = new BasicRequest {
        ProcessRequest = processRequest
      };
      return result;
    }
    /// <summary>
    /// Round-trips the container through text, so T's own attributes decide which members get
    /// filled.
    /// </summary>
    public static T Create<T>(JContainer source) {
      return JsonConvert.DeserializeObject<T>(source.ToString());
    }
    public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext) {
      return Enumerable.Empty<ValidationResult>();
    }
  }
}
