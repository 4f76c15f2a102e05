/*
 * Builds an admin grid that pairs each doctor read from a local ODBC DOCTOR table with a doctor
 * record held by a remote HTTP API, and lets a user relink a row to an API doctor or create one.
 * BindDoctors fetches both lists, stores them as JSON in ViewState and binds the merged rows; it
 * runs on first load, on entering edit mode and after an update. RowEditing fills the edit row's
 * dropdown from the ViewState copy of API doctors. RowUpdating reads both ViewState copies without
 * rebinding first, so it relies on an earlier request having stored them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using TelmeNix.Data.Odbc;
using SysaRio.Api.DataTransfer;
using PribeTia.Net.Http;
using TelmeNix.Web.UI;
using HttpMethod = System.Net.Http.HttpMethod;

namespace PribeTia.Admin.Setup
{
	public partial class Doctors : Page
	{
		/// <summary>
		/// ViewState keys for the JSON arrays that BindDoctors writes and the edit and update
		/// handlers read back.
		/// </summary>
		private const string KeyViewStateMyDoctors = "KeyViewStateMyDoctors";
		private const string KeyViewStateSellazaDoctors = "KeyViewStateSellazaDoctors";
		protected void Page_Load(object sender, EventArgs e)
		{
			// Only the first request binds here; the edit and update handlers rebind on their own.
			if(!IsPostBack)
			{
				BindControls();
			}
		}

		private void BindControls()
		{
			BindDoctors();
		}

		private void BindDoctors()
		{
			var configuration = default(PribeTia.ControlService.EngineConfiguration);
			using(var svc = PribeTia.ControlService.EngineControlServiceClient.Create())
			{
				configuration = svc.GetConfiguration();
			}
			// The doctor list comes from one GET, and the loop below adds one GET per doctor for
			// its person, so N doctors cost N+1 calls.
			var doctorsResponse = ApiConnector.Request<DoctorResult_v2[]>("Doctors/", HttpMethod.Get, null);
			var doctors = doctorsResponse.Result;

			var people = new List<PersonResult>();
			foreach(var doctor in doctors)
			{
				var ctr = ApiConnector.Request<PersonResult>($"Doctors/{doctor.Id}/Person/", HttpMethod.Get, null);
				var person = ctr.Result;
				people.Add(person);
			}
			// Only doctors whose PersonId equals the Id of a fetched person survive this inner
			// join; the result maps each doctor object to its person.
			var sellazaDoctors = doctors.Join(people, d => d.PersonId, p => p.Id, (d, p) => new { Doctor = d, Person = p }).ToDictionary(k => k.Doctor, v => v.Person);
			var myDoctors = new List<MyDoctor>();
			using(var compulinkConnector = new Connector(PribeTia.Data.Sybase.DbConfiguration.CompulinkDsnConnectionString))
			{
				var compulinkQuery = new StringBuilder(1204);
				// The column aliases are the names the row loop below reads, so renaming one means
				// changing both.
				compulinkQuery.AppendLine("select");
				compulinkQuery.AppendLine("	d.PROVUNIQUE as ClientIdentity, LAST as LastName, FIRST as FirstName, MIDDLE as MiddleName,");
				compulinkQuery.AppendLine("	d.ID as ShortName");
				compulinkQuery.AppendLine("from");
				compulinkQuery.AppendLine("	DOCTOR [d]");

				var compulinkResults = compulinkConnector.GetDataTable(compulinkQuery);

				foreach(System.Data.DataRow compulinkRow in compulinkResults.Rows)
				{
					var providerUnique = TelmeNix.DBNull.ToString(compulinkRow["ClientIdentity"]).Trim();
					var lastName = TelmeNix.DBNull.ToString(compulinkRow["LastName"]).Trim();
					var firstName = TelmeNix.DBNull.ToString(compulinkRow["FirstName"]).Trim();
					var middleName = TelmeNix.DBNull.ToString(compulinkRow["MiddleName"]).Trim();
					var shortName = TelmeNix.DBNull.ToString(compulinkRow["ShortName"]).Trim();

					//This can happen if a Compulink doctor's name is entered like D.C. Smith, M.D. or has only one name like Smith
					if(lastName.Length > 0 && firstName.Length > 0)
					{
						// Rows whose trimmed first or last name is empty are skipped, so such
						// doctors never appear in the grid.
						myDoctors.Add(new MyDoctor
						{
							ClientIdentity = providerUnique,
							LastName = lastName,
							FirstName = firstName,
							MiddleName = middleName,
							ShortName = shortName
						});
					}
				}
			}
			// The dictionary is stored as an array of key/value pairs, which is the shape the
			// handlers deserialize before rebuilding it.
			ViewState.Add(KeyViewStateMyDoctors, JsonConvert.SerializeObject(myDoctors.ToArray()));
			ViewState.Add(KeyViewStateSellazaDoctors, JsonConvert.SerializeObject(sellazaDoctors.ToArray()));

			// An empty list typed by an example lets the anonymous row type be named; the query's
			// select must use the same property names, types and order for AddRange to accept its
			// results.
			var multi = TelmeNix.Utility.CreateEmptyListByExample(new[] { new { MyIdentity = default(string), MyDoctorName = default(string), SellazaIdentity = default(int?), SellazaDoctorName = default(string), ShortName = default(string), SellazaShortNameConflict = false } });
			// Each practice doctor is matched to a service doctor whose ClientIdentity equals
			// either its PROVUNIQUE or its short name, with the short-name match flagged as
			// SellazaShortNameConflict. DefaultIfEmpty keeps unmatched practice doctors as rows
			// with no service identity, and a practice doctor matching several service doctors
			// produces several rows.
			var q = from md in myDoctors
					from cd in sellazaDoctors.Where(l => md.ClientIdentity == l.Key.ClientIdentity || md.ShortName == l.Key.ClientIdentity).DefaultIfEmpty()
					select new { MyIdentity = md.ClientIdentity, MyDoctorName = md.ListFormattedName, SellazaIdentity = cd.Equals(default(KeyValuePair<DoctorResult_v2, PersonResult>)) ? new int?() : cd.Key.Id, SellazaDoctorName = cd.Equals(default(KeyValuePair<DoctorResult_v2, PersonResult>)) ? string.Empty : ListFormattedPersonName(cd.Value), ShortName = md.ShortName, SellazaShortNameConflict = (!cd.Equals(default(KeyValuePair<DoctorResult_v2, PersonResult>))) && cd.Key.ClientIdentity == md.ShortName };
			// In the select above, a default KeyValuePair from DefaultIfEmpty means no match and
			// gives a null SellazaIdentity and an empty name. Rows are then sorted by the local
			// name, e.g. "Smith, John A" before "Smyth, Ann".
			var r = q.OrderBy(l => l.MyDoctorName).ToArray();
			multi.AddRange(r);
			uxLayoutDoctors.DataSource = multi;
			uxLayoutDoctors.DataBind();
		}

		/// <summary>
		/// A null person yields an empty string, so grid cells and dropdown text never receive
		/// null.
		/// </summary>
		private static string ListFormattedPersonName(PersonResult person)
		{
			var listFormatted = string.Empty;
			if(person != null)
			{
				listFormatted = ListFormattedPersonName(person.FirstName, person.MiddleName, person.LastName);
			}
			return listFormatted;
		}

		private static string ListFormattedPersonName(string firstName, string middleName, string lastName)
		{
			// First John, middle empty, last Smith gives "Smith, John"; middle A gives "Smith,
			// John A". A whitespace-only middle name counts as absent.
			return $"{lastName}, {firstName}{(string.IsNullOrWhiteSpace(middleName) ? string.Empty : $" {middleName}")}";
		}

		/// <summary>
		/// One row from the local DOCTOR table, round-tripped through ViewState as JSON, so its
		/// settable properties must stay serializable by Json.NET.
		/// </summary>
		private sealed class MyDoctor
		{
			private string _listFormattedName;
			public string ListFormattedName
			{
				get
				{
					// Computed on first read and cached, so later changes to FirstName, MiddleName
					// or LastName do not change the returned text.
					if(string.IsNullOrWhiteSpace(_listFormattedName))
					{
						_listFormattedName = ListFormattedPersonName(FirstName, MiddleName, LastName);
					}
					return _listFormattedName;
				}
			}
			public string ClientIdentity { get; set; }
			public string FirstName { get; set; }
			public string MiddleName { get; set; }
			public string LastName { get; set; }
			public string ShortName { get; set; }

			/// <summary>
			/// ShortName is not initialized here and stays null until set, unlike the other
			/// strings.
			/// </summary>
			public MyDoctor()
			{
				ClientIdentity = string.Empty;
				FirstName = string.Empty;
				MiddleName = string.Empty;
				LastName = string.Empty;
			}
		}

		protected void uxLayoutDoctors_RowDataBound(object sender, GridViewRowEventArgs e)
		{
			var rowType = e.Row.RowType;
			switch(rowType)
			{
				case DataControlRowType.DataRow:
					var button = e.Row.FindDescendantControlsOfType<Button>().FirstOrDefault();

					var jsonObject = JObject.FromObject(e.Row.DataItem);
					break;
			}
		}

		protected void uxLayoutDoctors_RowEditing(object sender, GridViewEditEventArgs e)
		{
			var grid = sender as GridView;
			var dataKeys = grid.DataKeys[e.NewEditIndex];
			grid.EditIndex = e.NewEditIndex;//Switches to edit mode.
			// EditIndex must be set before the rebind, because the edit-template controls looked
			// up below are created only by that DataBind.
			BindDoctors();
			var sellazaIdentity = TelmeNix.DBNull.ToNullableInt32(dataKeys["SellazaIdentity"]);
			var labelMyIdentity = grid.Rows[e.NewEditIndex].FindDescendantControlOfType<Label>("uxLabelMyDoctorName");
			var dropDownListMyDoctor = grid.Rows[e.NewEditIndex].FindDescendantControlOfType<DropDownList>("uxFieldMyDoctor");
			labelMyIdentity.Visible = true;
			dropDownListMyDoctor.Visible = false;
			// The same two variables are reused for the service doctor's label and dropdown. From
			// here on, labelMyIdentity refers to the service name label, which the selection step
			// at the end reads.
			labelMyIdentity = grid.Rows[e.NewEditIndex].FindDescendantControlOfType<Label>("uxLabelSellazaDoctorName");
			dropDownListMyDoctor = grid.Rows[e.NewEditIndex].FindDescendantControlOfType<DropDownList>("uxFieldSellazaDoctor");
			labelMyIdentity.Visible = false;
			dropDownListMyDoctor.Visible = true;

			//Build a list of Sellaza Doctors to be viewed in the dropdown.
			var sellazaDoctorsJson = (string)ViewState[KeyViewStateSellazaDoctors];
			var sellazaDoctors = new Dictionary<DoctorResult_v2, PersonResult>();
			// Rebuilt from the array form written by BindDoctors; Dictionary.Add throws if two
			// entries compare equal as keys.
			foreach(var sellazaDoctor in JsonConvert.DeserializeObject<KeyValuePair<DoctorResult_v2, PersonResult>[]>(sellazaDoctorsJson))
			{
				sellazaDoctors.Add(sellazaDoctor.Key, sellazaDoctor.Value);
			}

			var li = default(ListItem);
			//Fill the dropdown with existing Sellaza Doctors by Enabled state, then by order of name.
			var sellazaDoctorDDL = grid.Rows[e.NewEditIndex].FindDescendantControlOfType<DropDownList>("uxFieldSellazaDoctor");
			// Doctors without a person are left out. Enabled doctors come first because true sorts
			// after false and the order is descending; each group then sorts by formatted name.
			foreach(var selectableSellazaDoctor in sellazaDoctors
				.Where(l => l.Value != null)
				.OrderByDescending(l => l.Key.Enabled)
				.ThenBy(l => ListFormattedPersonName(l.Value)))
			{
				var listFormattedName = ListFormattedPersonName(selectableSellazaDoctor.Value);
				// The item value is the API doctor Id as text, which RowUpdating parses back into
				// selectedSellazaDoctorId.
				li = new ListItem(listFormattedName, selectableSellazaDoctor.Key.Id.ToString());
				if(selectableSellazaDoctor.Key.Enabled)
				{
					li.Attributes.Add("optgroup", "Active");
				}
				else
				{
					li.Attributes.Add("style", "color:#ccc;");
					li.Attributes.Add("optgroup", "Inactive");
				}
				sellazaDoctorDDL.Items.Add(li);
			}

			//Add a new Sellaza Doctor at the bottom of the list.
			li = new ListItem("Create New SELLAZA Doctor", "0");
			// RowUpdating treats the value 0 as a request to create a new person and doctor rather
			// than to update an existing one.
			li.Attributes.Add("style", "font-style:italic;");
			li.Attributes.Add("optgroup", "New");
			sellazaDoctorDDL.Items.Add(li);

			//If the Sellaza Doctor is already associated with a linked doctor, check it.
			var listItem = sellazaDoctorDDL.Items.FindByText(labelMyIdentity.Text);
			// The match is by the row's current service doctor name, so when two doctors format to
			// the same name the first in dropdown order is chosen. With no match the dropdown
			// keeps its first item.
			if(listItem != null)
			{
				sellazaDoctorDDL.SelectedValue = listItem.Value;
			}
		}

		/// <summary>
		/// Reads the row's keys and both ViewState copies, unlinks the previously matched API
		/// doctor, then creates a new person and doctor or updates the chosen one, and finally
		/// leaves edit mode and rebinds.
		/// </summary>
		protected void uxLayoutDoctors_RowUpdating(object sender, GridViewUpdateEventArgs e)
		{
			var grid = sender as GridView;
			var dataKeys = grid.DataKeys[e.RowIndex];
			var sellazaIdentity = TelmeNix.DBNull.ToNullableInt32(dataKeys["SellazaIdentity"]) ?? default(int); //This could be 0, which would be ok.
			var dropDownListMyDoctor = grid.Rows[e.RowIndex].FindDescendantControlOfType<DropDownList>("uxFieldMyDoctor");
			dropDownListMyDoctor.Visible = true;
			var dropDownListSellazaDoctor = grid.Rows[e.RowIndex].FindDescendantControlOfType<DropDownList>("uxFieldSellazaDoctor");
			var myIdentity = TelmeNix.DBNull.ToString(dataKeys["MyIdentity"]); //Compulink doctors have PROVUNIQUE values and do not have ints.

			//Get the "Other Source" doctors data from the ViewState
			var myDoctorsJson = (string)ViewState[KeyViewStateMyDoctors];
			// SingleOrDefault below throws if two local doctors share this identity and yields
			// null if none does.
			var myDoctors = JsonConvert.DeserializeObject<MyDoctor[]>(myDoctorsJson);
			//Get the current data for this GridViewRow...
			var sourceMyDoctor = myDoctors.Where(l => l.ClientIdentity == myIdentity).SingleOrDefault();
			//Get the data from the user input for the selected Sellaza Doctor...
			int selectedSellazaDoctorId = TelmeNix.DBNull.ToInt32(dropDownListSellazaDoctor.SelectedValue);

			// A row that already had a matched API doctor first has that doctor's ClientIdentity
			// cleared with a PATCH, so the old link is removed before the new one is written.
			if(sellazaIdentity != 0)
			{
				var getDoctorResponse = ApiConnector.Request<DoctorResult>($"Doctors/{sellazaIdentity}/", HttpMethod.Get, null);
				var serverDoctor = new { ClientIdentity = string.Empty };
				ApiConnector.Request($"Doctors/{sellazaIdentity}/", PribeTia.Net.Http.HttpMethod.Patch, serverDoctor);
			}

			if(selectedSellazaDoctorId == 0) //Create a Person and subsequently a Doctor
			{
				// Only the names come from the local row; the birth date is today's UTC date, and
				// email and gender are empty strings.
				var personRequest = new PersonRequest
				{
					DateOfBirth = DateTime.UtcNow.Date,
					EmailAddress = string.Empty,
					FirstName = sourceMyDoctor.FirstName,
					MiddleName = sourceMyDoctor.MiddleName,
					LastName = sourceMyDoctor.LastName,
					Gender = string.Empty,
				};
				// The POST returns the new person's Id, which becomes the PersonId of the doctor
				// created next, so these two calls must run in this order.
				var postPersonResponse = ApiConnector.Request<int>("People/", HttpMethod.Post, personRequest);
				var personId = postPersonResponse.Result;

				var doctorRequest = new DoctorRequest
				{
					ClientIdentity = sourceMyDoctor.ClientIdentity,
					Enabled = true,
					PersonId = personId,
					ShortName = sourceMyDoctor.ShortName
				};
				ApiConnector.Request("Doctors/", HttpMethod.Post, doctorRequest);
			}
			else //Save an existing Sellaza Doctor
			{
				var sellazaDoctorsJson = (string)ViewState[KeyViewStateSellazaDoctors];
				var sellazaDoctors = new Dictionary<DoctorResult_v2, PersonResult>();
				foreach(var sellazaDoctor in JsonConvert.DeserializeObject<KeyValuePair<DoctorResult_v2, PersonResult>[]>(sellazaDoctorsJson))
				{
					sellazaDoctors.Add(sellazaDoctor.Key, sellazaDoctor.Value);
				}
				// Single throws unless exactly one cached doctor has the selected Id, e.g. one
				// created after this page last bound.
				var selectedSellazaDoctor = sellazaDoctors.Where(l => l.Key.Id == selectedSellazaDoctorId).Single();
				// The cached doctor from ViewState is changed in place and sent with PUT, so its
				// other fields are the values BindDoctors fetched.
				selectedSellazaDoctor.Key.ClientIdentity = sourceMyDoctor.ClientIdentity;
				selectedSellazaDoctor.Key.ShortName = sourceMyDoctor.ShortName;
				ApiConnector.Request($"Doctors/{selectedSellazaDoctor.Key.Id}/", HttpMethod.Put, selectedSellazaDoctor.Key);
			}
			// Leaving edit mode before rebinding renders every row read-only, with fresh data from
			// both sources.
			grid.EditIndex = -1;
			BindDoctors();
		}
	}
}
