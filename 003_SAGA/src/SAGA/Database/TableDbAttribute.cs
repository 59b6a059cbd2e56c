using System;

namespace Saga.Database
{
    /// <summary> 
    /// Names the server table of an entity (with a title) or of a DbTable (with its entity type).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class TableDbAttribute : Attribute
    {
        /// <summary>
        /// Not inherited: each subclass must carry its own attribute.
        /// </summary>
        public string Table;
        public string Title;
        public Type EntityType;

        /// <summary>
        /// For an entity class; EntityType stays null.
        /// </summary>
        public TableDbAttribute(string table, string title)
        {
            this.Table = table;
            this.Title = title;
        }

        /// <summary>
        /// For a DbTable class, naming the entity type it holds; Title stays null.
        /// </summary>
        public TableDbAttribute(string table, Type entityType)
        {
            this.Table = table;
            this.EntityType = entityType;
        }
    }
}
