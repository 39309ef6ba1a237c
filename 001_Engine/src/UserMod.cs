/*
 * Loads a one-time set of resource changes from a binary Excel workbook and applies it to a User.
 * The constructor hands each sheet, by its name, to a populate method that fills the settings, the
 * absolute and delta resource lists or the experiment list. TryExecuteMod later reads those lists
 * and bases its once-only check on Version, which is read from the Data sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Excel;
using System.IO;
using System.Reflection;

namespace Engine
{
    public class UserMod
    {

        private List<Resource> _absolutes = new List<Resource>();

        public List<Resource> Absolutes
        {
            get { return _absolutes; }
            set { _absolutes = value; }
        }
        private List<Resource> _deltas = new List<Resource>();

        public List<Resource> Deltas
        {
            get { return _deltas; }
            set { _deltas = value; }
        }

        /// <summary>
        /// Stays null unless an Experiments sheet is read, whereas Absolutes and Deltas start as
        /// empty lists.
        /// </summary>
        private List<Experiment> _experiments;

        public List<Experiment> Experiments
        {
            get { return _experiments; }
            set { _experiments = value; }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private string _version;

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

		public UserMod(Stream fileStream){
			using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
			{
				// Sheets with any other name are skipped, and a repeated Changes or Experiments
				// sheet replaces the lists built from the earlier one.
				do {
					switch(excelReader.Name){
					case "Data":
						this.PopulateData(excelReader);
						break;
					case "Changes":
						this.PopulateChanges(excelReader);
						break;
					case "Experiments":
						this.PopulateExperiments(excelReader);
						break;
					}
				} while (excelReader.NextResult());
			}
		

		}

		/// <summary>
		/// Each row is a name/value pair: column 0 is matched against public property names, and
		/// column 1 is read with the getter for that property's type. Only string, int, float,
		/// double and bool properties are set, rows with unmatched names are ignored, and no header
		/// row is skipped.
		/// </summary>
		public void PopulateData(IExcelDataReader excelReader){
			PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
			while (excelReader.Read()) {
				foreach(var info in properties){
					if(excelReader.GetString(0) == info.Name){
							if(info.PropertyType == typeof(string)){
								info.SetValue(this, excelReader.GetString(1), null);
							} else if(info.PropertyType == typeof(int)){
								info.SetValue(this, excelReader.GetInt32(1), null);
							}else if(info.PropertyType == typeof(float)){
								info.SetValue(this, excelReader.GetFloat(1), null);
							}else if(info.PropertyType == typeof(double)){
								info.SetValue(this, excelReader.GetDouble(1), null);
							}else if(info.PropertyType == typeof(bool)){
								info.SetValue(this, excelReader.GetBoolean(1), null);
							}
					}
				}
			}
		}

		private void PopulateExperiments(IExcelDataReader excelReader){
			this.Experiments = new List<Experiment> ();
			// Discards the header row before the name/value rows are read.
			excelReader.Read ();
			while(excelReader.Read()){
				var name = excelReader.GetString(0);
				var val = excelReader.GetInt32(1);

				this.Experiments.Add(new Experiment(){
					Name = name, 
					Value = val
				});
			}
		}

		private void PopulateChanges(IExcelDataReader excelReader){
			this.Absolutes = new List<Resource> ();
			this.Deltas = new List<Resource> ();
			excelReader.Read ();
			while(excelReader.Read()){
				
				// Column 2 sorts the row into "absolute" or "delta"; a row with any other value is
				// dropped.
				var type = excelReader.GetString(2);
				var res = new Resource(){ 
					Name = excelReader.GetString(0),
					Count = excelReader.GetDouble(1)
				};
				if(type == "absolute"){
					this.Absolutes.Add(res);
				} else if(type == "delta"){
					this.Deltas.Add(res);
				}
			}
		}


		/// <summary>
		/// Returns false and changes nothing if this Version is already in the user's history.
		/// Absolutes are applied before deltas, so a resource listed in both ends as the absolute
		/// plus the delta: setting it to 100 and then adding 5 gives 105.
		/// </summary>
		public bool TryExecuteMod(User user){

			if (user.UserModHistory.Contains (this.Version)) {
				return false;
			}
			foreach (var mod in this.Absolutes) {
				user.GetResource(mod.Name).Count = mod.Count;
			}

			foreach (var mod in this.Deltas) {
				user.GetResource(mod.Name).Count += mod.Count;
			}

			user.UserModHistory.Add (this.Version);
			return true;
		}

    }
}
