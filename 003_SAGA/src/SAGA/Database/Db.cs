using System;
using System.Reflection;

namespace Saga.Database
{
    /// <summary> 
    /// Marks a property that DbBase reads from JSON and writes to JSON under the key Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class Db : Attribute
    {
        /// <summary> 
        /// JSON key of the property
        /// </summary>
        public string Name;

        /// <summary> 
        /// The property that names the item (DbBase.DefaultAttribute)
        /// </summary>
        public bool Default;

        /// <summary> 
        /// The value is a string id of the "lang" table
        /// </summary>
        public bool Localized;

        /// <summary> 
        /// The value is the id of an item of this table
        /// </summary>
        public string Reference;

        /// <summary> 
        /// The property the attribute was read from (set by DbBase.Attributes and DbBase.GetDbAttributes)
        /// </summary>
        public PropertyInfo propertyInfo;

        /// <summary>
        /// Only the JSON key is set: Default and Localized stay false, and Reference stays null.
        /// </summary>
        public Db(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// For a property that names the item or holds a lang id; Reference stays null.
        /// </summary>
        public Db(string name, bool isDefault, bool localized)
        {
            this.Name = name;
            this.Default = isDefault;
            this.Localized = localized;
        }

        /// <summary>
        /// For a property holding another item's id; Localized stays false.
        /// </summary>
        public Db(string name, string reference, bool isDefault)
        {
            this.Name = name;
            this.Reference = reference;
            this.Default = isDefault;
        }
    }
}
