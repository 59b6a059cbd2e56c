/*
 * Maps public properties marked with the Db attribute to and from SimpleJSON objects by
 * reflection, and keeps editor bookkeeping for each item. ToJSON walks the tagged properties and
 * writes each value as one of three things: a nested object for DbBase-typed properties, a
 * re-parsed array for enumerable ones, or a string node built by objectToString. Parse walks the
 * same properties, looks up each attribute Name as a key in the incoming object, and turns its
 * text back into a value with objectFromString before setting the property. Parse calls
 * OnParseStarted and OnParseFinished around the walk so subclasses can hook both ends. Clone
 * chains ToJSON into Parse on a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;

using Saga.Security;
using Saga.Utils;
using SimpleJSON;
using Convert = Saga.Utils.Convert;

namespace Saga.Database
{
    /// <summary>
    /// Base for items whose state lives in Db-tagged public properties. Only those properties take
    /// part in ToJSON, Parse, Attributes and Clone.
    /// </summary>
    public class DbBase
    {
        #region Editor Properties
        public int _editorFlag = 0;

        public enum EditorState
        {
            Default = 0,
            Added,
            Modified,
        }
        public EditorState _editorState = EditorState.Default;

        /// <summary> 
        /// If the item has been modified or not
        /// </summary>
        public bool _dirty
        {
            get
            {
                // Added and Modified both read as dirty, so a true result does not tell which of
                // the two is set.
                return _editorState != EditorState.Default;
            }
            set
            {
                // Setting true records Modified even for an item that was Added, so the Added
                // state is lost. Setting false returns the item to Default.
                _editorState = value ? EditorState.Modified : EditorState.Default;
            }
        }

        /// <summary> 
        /// Any data to be attached
        /// </summary>
        public object _userData = null;
        #endregion

        #region Parsing Properties
        public enum ParseErrorCodes
        {
            None = 0,
            InvalidJSON,
            InvalidJSONClass,
            InvalidJSONArray,
            NotExistingJSONValue
        }
        /// <summary>
        /// Parse(JSONClass) resets this to None on each call. The code here sets only InvalidJSON.
        /// </summary>
        public ParseErrorCodes parseError = ParseErrorCodes.None;
        #endregion

        /// <summary> 
        /// Title of the Item
        /// </summary>
        public virtual string Title
        {
            get
            {
                // Empty unless a subclass overrides it.
                return "";
            }
        }

        /// <summary> 
        /// Serialize to JSON Object by reading all properties tagged with CLDbAttribute
        /// </summary>
        [Browsable(true)]
        public JSONClass ToJSON
        {
            get
            {
                JSONClass jc = new JSONClass();
                
				// GetProperties returns all public properties, inherited ones included. Reflection
				// gives no fixed order, so key order in the output is not guaranteed.
				PropertyInfo[] properties = GetType().GetProperties();

                for (int i = 0; i < properties.GetLength(0); ++i)
                {
                    PropertyInfo prop = properties[i];
                    // Passing true for inherit also finds a Db attribute declared on an overridden
                    // base property. Only the first attribute found is used.
                    object[] attributes = prop.GetCustomAttributes(typeof(Db), true);
                    if (attributes.Length > 0)
                    {
                        Db attrib = attributes[0] as Db;
                        string key = attrib.Name;

                        // Properties typed as DbBase or a subclass nest as JSON objects. A null
                        // value drops the key entirely instead of writing null.
                        if (prop.PropertyType.IsSubclassOf(typeof(DbBase)) || prop.PropertyType == typeof(DbBase))
                        {
                            DbBase db = prop.GetValue(this, null) as DbBase;
                            if (db != null)
                                jc.Add(key, db.ToJSON);	//serialize to JSONClass and add to object
                        }
                        else
                            if (prop.PropertyType.GetInterface("IEnumerable") != null && prop.PropertyType != typeof(string))
                        {
                            // Strings are excluded because string implements IEnumerable. Other
                            // enumerables rely on the property type's TypeConverter producing JSON
                            // array text, which is parsed again here, as JSONTableConverter does
                            // for tables.
                            string jsonstring = objectToString(prop.PropertyType, prop.GetValue(this, null));
                            if (jsonstring != null)
                            {
                                // When the text is not a JSON array, the as cast gives null and
                                // that null is added under the key.
                                JArray jc_o = JSON.Parse(jsonstring) as JArray;
                                jc.Add(key, jc_o);
                            }
                        }
                        else
                        {
                            // All other values, numbers and bools included, are stored as string
                            // data nodes. A tagged int 5 goes in as the text "5".
                            string value = objectToString(prop.PropertyType, prop.GetValue(this, null));
                            if (value != null)
                            {
                                JSONData json_data = new JSONData(value);
                                jc.Add(key, json_data);
                            }
                        }
                    }
                }
                return jc;
            }
        }

        #region Static Serialization/deserialization code
        /// <summary> 
        /// Get object from json data/property value
        /// </summary>
        public static object objectFromString(Type propertyType, string propertyValue)
        {
            // Dispatches on the exact type. The Safe wrappers and primitives go through
            // Saga.Utils.Convert with fallbacks: int and SafeInt fall back to 0, DateTime to the
            // current time, and TimeSpan to zero.
            if (propertyType == typeof(SafeString))
            {
                SafeString ss = new SafeString(propertyValue);
                return ss;
            }
            else if (propertyType == typeof(SafeInt))
            {
                SafeInt ss = new SafeInt(Convert.toInt(propertyValue, 0));
                return ss;
            }
            else if (propertyType == typeof(int))
            {
                int ss = Convert.toInt(propertyValue, 0);
                return ss;
            }
            else if (propertyType == typeof(SafeFloat))
            {
                SafeFloat sf = new SafeFloat(Convert.toFloat(propertyValue));
                return sf;
            }
            else if (propertyType == typeof(SafeBool))
            {
                SafeBool sb = new SafeBool(Convert.toBool(propertyValue));
                return sb;
            }
            else if (propertyType == typeof(bool))
            {
                bool sb = Convert.toBool(propertyValue);
                return sb;
            }
			else if (propertyType == typeof(float))
			{
				float sb = Convert.toFloat(propertyValue);
				return sb;
			}
			else if (propertyType == typeof(DateTime))
			{
				// An unparseable date becomes DateTime.Now at the moment of parsing, so the loaded
				// value changes between loads.
				DateTime sb = Convert.toDateTime(propertyValue, DateTime.Now);
				return sb;
			}
			else if (propertyType == typeof(TimeSpan))
			{
				TimeSpan sb = Convert.toTimeSpan(propertyValue, TimeSpan.Zero);
				return sb;
			}
            else if (propertyType.IsEnum)
            {
                object ob = null;
                // A null text gives the enum's zero value.
                if (propertyValue == null)
                {
                    ob = Activator.CreateInstance(propertyType);
                }
                else
                {
                    try
                    {
                        // The match ignores case, so "added" parses as Added. An unknown name
                        // falls back to the zero value instead of throwing.
                        ob = Enum.Parse(propertyType, propertyValue, true);
                    }
                    catch (Exception e)
                    {
                        ob = Activator.CreateInstance(propertyType);
                    }
                }

                return ob;
            }
            else
            {
                TypeConverter converter = null;
                object result = null;
                try
                {
                    // Remaining types, such as string or a DbBase subclass, use whatever
                    // TypeConverter TypeDescriptor returns, read with invariant culture. This is
                    // how JSONClassConverter or JSONTableConverter rebuild nested values from
                    // their JSON text.
                    converter = TypeDescriptor.GetConverter(propertyType);
                }
                catch (System.ArgumentException e)
                {
                    Helper.LogWarning(e.Message);
                }

                try
                {
                    // When conversion throws ArgumentException, the warning is logged and null is
                    // returned. Parse then assigns that null to the property.
                    result = converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, propertyValue);
                }
                catch (System.ArgumentException e)
                {
                    if (propertyType.IsEnum)
                    {
                        result = Activator.CreateInstance(propertyType);
                    }

                    Helper.LogWarning(e.Message);
                }

                return result;
            }
        }

        /// <summary> 
        /// Get json data/property value from object
        /// </summary>
        public static string objectToString(Type propertyType, object propertyValue)
        {
            try
            {
                // A null type or value gives null, which makes ToJSON leave the key out.
                if (propertyType == null || propertyValue == null) return null;

                if (propertyType == typeof(DateTime))
                {
                    // DateTime and TimeSpan are formatted by Saga.Utils.Convert instead of a
                    // TypeConverter, matching the toDateTime and toTimeSpan calls in
                    // objectFromString.
                    return Convert.toString((DateTime)propertyValue);
                }
                else if (propertyType == typeof(TimeSpan))
                {
                    return Convert.toString((TimeSpan)propertyValue);
                }
                else
                {
                    TypeConverter converter = null;
                    try
                    {
                        converter = TypeDescriptor.GetConverter(propertyType);
                    }
                    catch (Exception e)
                    {
                        Helper.LogWarning(e.Message);
                    }

                    // With no converter the result is null, so the property is left out of the
                    // JSON.
                    return converter == null ? null : converter.ConvertToString(propertyValue);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message carries the original
                // message, the stack trace, the type and the value. The inner exception passed on
                // is ex.InnerException, not ex itself.
                StringBuilder builder = new StringBuilder();
                builder.Append(ex.Message).Append(",");
                builder.Append(ex.StackTrace).Append(",");
                builder.AppendFormat("type {0}, value {1}", propertyType, propertyValue).Append(",");
                throw new Exception(builder.ToString(), ex.InnerException);
            }
        }
        #endregion

        /// <summary> 
        /// Initialize all properties depending on JObject
        /// </summary>
        public bool Parse(JSONClass ocl)
        {
            // OnParseStarted runs before parseError is reset, so anything the hook writes to
            // parseError is overwritten.
            OnParseStarted(ocl);
            parseError = ParseErrorCodes.None;

            if (ocl != null)
            {
                // If AsObject yields null, the input is reported as InvalidJSON and no property is
                // touched.
                JSONClass jo = ocl.AsObject;
                if (jo != null)
                {

                    PropertyInfo[] properties = GetType().GetProperties();

                    #region For Each Property in current type
                    for (int i = 0; i < properties.GetLength(0); ++i)
                    {
                        PropertyInfo prop = properties[i];

                        object[] attributes = prop.GetCustomAttributes(typeof(Db), true);

                        if (attributes.Length > 0)
                        {
                            Db attrib = attributes[0] as Db;
                            string key = attrib.Name;

                            #region For Each Matching Key in the JClass
                            // Keys absent from the JSON leave the property at its current value.
                            // Constructor defaults therefore survive, such as DbEntity's generated
                            // Id when "id" is missing. The lookup is an exact, case-sensitive key
                            // match.
                            if (ocl.m_Dict.ContainsKey(key))
                            {
                                JObject j = ocl[key];

                                //jv is for string variable
                                #region Convert JSON to String variable
                                string jv = "";
                                // Nodes with at least one child, that is objects or arrays, are
                                // passed on as JSON text for a converter to rebuild. Leaf nodes
                                // pass their raw Value, so {"id":"abc"} hands "abc" to
                                // objectFromString.
                                if (j.Count > 0)
                                {
                                    jv = j.ToString();
                                }
                                else
                                {
                                    jv = j.Value;
                                }                             
                                #endregion

                                object obj = objectFromString(prop.PropertyType, jv);

                                // Reflection throws here if the property has no setter or the
                                // converted value does not fit the property type.
                                prop.SetValue(this, obj, null);
                            }
                            #endregion
                        }
                    }
                    #endregion
                }
                else
                {
                    parseError = ParseErrorCodes.InvalidJSON;
                }
            }
            else
            {
                parseError = ParseErrorCodes.InvalidJSON;
            }

            // OnParseFinished runs even for invalid input, and it sees the final parseError.
            OnParseFinished(ocl);
            return parseError == ParseErrorCodes.None;
        }

		/// <summary> 
		/// Initialize all properties with passed JSON String
		/// </summary>
		public bool Parse(string data)
		{
			// Text whose root is not a JSON object reaches the other overload as null and is
			// reported as InvalidJSON. A null string returns false without calling either hook.
			if (data != null)
			{
				return Parse(JSON.Parse(data) as JSONClass);
			}
			return false;
		}

        /// <summary> 
        /// Get Attributes map with Name and PropertyName
        /// </summary>
        public Dictionary<string, Db> Attributes
        {
            // Keys are C# property names, not JSON Names. Each Db value has propertyInfo filled in
            // so the caller can read or write the property.
            get
            {
                Dictionary<string, Db> attrs = new Dictionary<string, Db>();

                PropertyInfo[] properties = GetType().GetProperties();

                for (int i = 0; i < properties.GetLength(0); ++i)
                {
                    PropertyInfo prop = properties[i];

                    object[] attributes = prop.GetCustomAttributes(typeof(Db), true);
                    if (attributes != null && attributes.Length > 0)
                    {
                        Db attrib = attributes[0] as Db;
                        attrib.propertyInfo = prop;
                        attrs[prop.Name] = attrib;
                    }
                }

                return attrs;
            }
        }

        public virtual void OnParseFinished(JSONClass jc)
        {

        }
        public virtual void OnParseStarted(JSONClass jc)
        {

        }

        /// <summary> 
        /// Get Default Attribute
        /// </summary>
        public Db DefaultAttribute
        {
            get
            {
                // Returns the first Db flagged Default. If none is flagged, it returns the first
                // tagged property met while enumerating. It returns null only when the type has no
                // tagged properties.
                Db first = null;
                Dictionary<string, Db> attributes = this.Attributes;
                foreach (KeyValuePair<string, Db> kv in attributes)
                {
                    if (first == null)
                        first = kv.Value;
                    if (kv.Value.Default)
                        return kv.Value;
                }

                return first;
            }
        }

        /// <summary> 
        /// Get Default Attribute Name
        /// </summary>
        public string DefaultAttributeName
        {
            get
            {
                // Empty string when the type has no Db-tagged property.
                Db d = DefaultAttribute;
                if (d != null)
                {
                    return d.Name;
                }
                else
                    return "";
            }


        }

        public override string ToString()
        {
            // Runs a full reflection pass through ToJSON and returns its JSON text.
            return this.ToJSON.ToString();
        }

        /// <summary> 
        /// Get All Attributes of Current Type
        /// </summary>
        public static List<Db> GetDbAttributes(Type type)
        {
            // The same scan as Attributes, but static, for any type, and returned as a list. Two
            // properties sharing one JSON Name both appear.
            List<Db> attrs = new List<Db>();

            PropertyInfo[] properties = type.GetProperties();

            for (int i = 0; i < properties.GetLength(0); ++i)
            {
                PropertyInfo prop = properties[i];

                object[] attributes = prop.GetCustomAttributes(typeof(Db), true);
                if (attributes.Length > 0)
                {
                    Db attrib = attributes[0] as Db;
                    attrib.propertyInfo = prop;
                    attrs.Add(attrib);
                }
            }

            return attrs;
        }

        /// <summary> 
        /// Clone the current Item deep copying all properties
        /// </summary>
        public T Clone<T>() where T : DbBase, new()
        {
            // Copies through a JSON round trip, so only Db-tagged properties carry over. Editor
            // state, _userData and parseError start fresh on the copy. For a DbEntity, the
            // source's id overwrites the copy's generated one. If T differs from this type, only
            // keys the two share are copied.
            T item = new T();
            item.Parse(this.ToJSON);
            return item;
        }
    }
}
