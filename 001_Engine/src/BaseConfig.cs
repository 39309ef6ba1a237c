/*
 * Fills config objects from spreadsheet rows by reflection: a row's first column names a public
 * property and its second column holds the value. PopulateMachineConfig writes into this object,
 * while PopulateMultiVariantMachineConfig writes into a given instance and logs names it cannot
 * match. Both build a name-to-property map with GetProperties, read the reader to its end, and
 * call the virtual CheckForSpecialConfigEntry on every row so subclasses can handle rows the
 * generic copy does not.
 */
using Excel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Engine
{
    public class BaseConfig
    {
	    public BaseConfig()
	    {
		    
	    }
	    
        /// <summary>
        /// Rows with an empty first cell or an unknown name are skipped silently; a matched
        /// property whose type is not string, int, float, double or bool is left unset. A later row
        /// with the same name overwrites the earlier value.
        /// </summary>
        public void PopulateMachineConfig(IExcelDataReader excelReader)
        {
	        Dictionary<string, PropertyInfo> properties = GetProperties(this.GetType());

	        while (excelReader.Read())
	        {
	            var setting = excelReader.GetString(0);
	            
	            if (!string.IsNullOrEmpty(setting) && properties.ContainsKey(setting))
	            {
		            
		            PropertyInfo propInfo = properties[setting];

		            
		            if (propInfo.PropertyType == typeof(string))
		            {
			            propInfo.SetValue(this, excelReader.GetString(1), null);
		            }
		            else if (propInfo.PropertyType == typeof(int))
		            {
			            propInfo.SetValue(this, excelReader.GetInt32(1), null);
		            }
		            else if (propInfo.PropertyType == typeof(float))
		            {
						propInfo.SetValue(this, excelReader.GetFloat(1),  null);  
		            }
		            else if (propInfo.PropertyType == typeof(double))
		            {
						propInfo.SetValue(this, excelReader.GetDouble(1),  null);  
		            }
		            else if (propInfo.PropertyType == typeof(bool))
		            {
			            propInfo.SetValue(this, excelReader.GetBoolean(1),  null);  
		            }
	            }
		        
		        // Runs for every row, skipped ones included, while the reader is still on that
		        // row.
		        CheckForSpecialConfigEntry(excelReader);
	        }
        }

        public void PopulateMultiVariantMachineConfig(IExcelDataReader excelReader, int variant, object instance)
        {
	        Dictionary<string, PropertyInfo> properties = GetProperties(instance.GetType());

	        while (excelReader.Read())
	        {
		        var setting = excelReader.GetString(0);
	            
		        if (!string.IsNullOrEmpty(setting)) 
		        {
			        if (properties.ContainsKey(setting))
			        {
				        PropertyInfo propInfo = properties[setting];

				        if (propInfo.PropertyType == typeof(string)) {
					        propInfo.SetValue(instance, excelReader.GetString(1), null);
				        }
				        else if (propInfo.PropertyType == typeof(int))
				        {
					        propInfo.SetValue(instance, excelReader.GetInt32(1),  null);
				        }
				        else if (propInfo.PropertyType == typeof(float))
				        {
					        propInfo.SetValue(instance, excelReader.GetFloat(1),  null);  
				        }
				        else if (propInfo.PropertyType == typeof(double))
				        {
					        propInfo.SetValue(instance, excelReader.GetDouble(1),  null);  
				        }
				        else if (propInfo.PropertyType == typeof(bool))
				        {
					        propInfo.SetValue(instance, excelReader.GetBoolean(1),  null);  
				        }
			        }
			        else
			        {
				        // Reached only for a non-empty first cell; the message gives the setting
				        // and the instance's runtime type.
				        Logger.Log(string.Format("Property {0} not found in {1} of Game.bytes", setting, instance.GetType().ToString()));
			        }
		        }
		        
		        CheckForSpecialConfigEntry(excelReader);
	        }
        }

        /// <summary>
        /// Lookup is by exact, case-sensitive name over the public instance and static properties
        /// of the given type; Add throws on a repeated name.
        /// </summary>
        private Dictionary<string, PropertyInfo> GetProperties(Type reflectedType)
        {
	        PropertyInfo[] properties = reflectedType.GetProperties();

	        Dictionary<string, PropertyInfo> propLookup = new Dictionary<string, PropertyInfo>();
	        foreach (PropertyInfo prop in properties)
	        {
		        propLookup.Add(prop.Name, prop);
	        }
	        return propLookup;
        }
        
	    /// <summary>
	    /// Does nothing here; subclasses override it to read the current row.
	    /// </summary>
	    public virtual void CheckForSpecialConfigEntry(Excel.IExcelDataReader excelReader)
        {
	        
        }
    }
}
