/*
 * Keeps a list of DbBase items under a table name and turns it to and from a JSON array by handing
 * each element to DbBase.ToJSON and DbBase.Parse. Parse clears the list, builds a new T for each
 * array element, and keeps only the elements whose own Parse succeeds, calling OnParseStarted and
 * OnParseFinished around the loop. Helpers filter dirty items, look up DbEntity ids, slice ranges
 * and replace contents. The two TypeConverters write a table or a single DbBase to JSON text and
 * read it back. DbBase.objectFromString and objectToString take this route through TypeDescriptor
 * for types carrying these converters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

using Saga.Security;
using Saga.Utils;
using SimpleJSON;

namespace Saga.Database
{
    /// <summary> 
    /// 
    /// Saga Table is a collection of Items with a Custom Type Tag.
    /// 
    /// </summary>
    public class DbTable<T> : List<T> where T : DbBase, new()
    {
        #region Public Members

        /// <summary>
        /// In the code here the name is only copied by ToRange and printed in parse warnings. It
        /// converts from and to string, as the constructor and ToRange show.
        /// </summary>
        public SafeString Table;

        #endregion

        #region Constructors
        public DbTable()
        {

        }
        public DbTable(string tableName)
        {
            this.Table = tableName;
        }
        #endregion

        public bool Contains(DbBase item)
        {
            // The cast throws InvalidCastException when item is a DbBase that is not a T. A null
            // item passes the cast.
            return base.Contains((T)item);
        }

        public DbTable<T> dirty
        {
            get
            {
                // Builds a new, unnamed table holding the same item references whose state is
                // Added or Modified. The table is rebuilt on every read.
                DbTable<T> items = new DbTable<T>();
                foreach (T item in this)
                {
                    if (item._dirty)
                        items.Add(item);
                }

                return items;
            }
        }

        /// <summary>
        /// Set to typeof(T) for each table instance.
        /// </summary>
        public Type EntityType = typeof(T);

        #region ToString/Serialize

        public override string ToString()
        {
            return this.ToJSON.ToString();
        }

        #endregion

        #region Find Methods        
        public T findById(string sId)
        {
            // Scans in list order and returns the first DbEntity whose SafeString Id equals sId.
            // Items that are not DbEntity never match, and null is returned when nothing matches.
            int count = this.Count;
            for (int i = 0; i < count; ++i)
            {
                T item = this[i];
                var ent = item as DbEntity;
                if (ent !=null && ent.Id == sId)
                    return item;
            }
            return null;
        }
        #endregion

        #region Conversions
        /// <summary> 
        /// Get Sub Table By start and count
        /// </summary>
        public DbTable<T> ToRange(int start, int count = -1)
        {
            // The slice keeps the table name and shares item references with this table.
            DbTable<T> scope = new DbTable<T>((string)this.Table);   //this is to say same name

            // A negative start or one past the end gives an empty table instead of throwing.
            if (start < 0) return scope;

            if (start >= this.Count) return scope;

            // A negative count, including the default -1, means through the end, and a count that
            // runs too long is clipped. With 10 items, start 8 and count 5, end is 12 and is
            // clipped to 9, so items 8 and 9 are copied.
            if (count < 0)
                count = this.Count - start;

            int end = start + count - 1;

            if (end >= this.Count)
                end = this.Count - 1;

            for (int i = start; i <= end; ++i)
            {
                scope.Add(this[i]);
            }

            return scope;
        }

        /// <summary>
        /// converts the table into a list.
        /// </summary>
        public List<T> ToList()
        {
            List<T> list = new List<T>();
            list.AddRange(this);
            return list;
        }

        /// <summary>
        /// converts the table into an array.
        /// </summary>
        public M[] ToArray<M>() where M : class
        {
            List<M> list = new List<M>();
            foreach (var t in this)
            {
                // Items that are not an M become null entries, so the array length equals Count.
                var m = t as M;
                list.Add(m);
            }
            return list.ToArray();
        }

        public DbBase[] ToDbArray()
        {
            List<DbBase> list = new List<DbBase>();
            foreach (var t in this)
            {
                list.Add(t);
            }
            return list.ToArray();
        }

        [Browsable(false)]
        public T Random
        {
            get
            {
                if (this.Count > 0)
                {
                    // A new Random is created on each read. Next(Count) gives 0 to Count-1, so
                    // every index can be picked.
                    Random ctime = new Random();
                    int pos = ctime.Next(this.Count);
                    return this[pos];
                }
                else
                    return null;
            }
        }

        #endregion

        #region Serialize/Parsing

        [Browsable(false)]
        public JArray ToJSON
        {
            get
            {
                // Each element is serialized by its own DbBase.ToJSON, in list order.
                JArray array = new JArray();
                for (int i = 0; i < this.Count; ++i)
                {
                    T item = this[i];

                    JSONClass val = item.ToJSON;

                    array.Add(val);
                }
                return array;
            }
        }
        #endregion

        #region Deserialization
        public bool Parse(JArray ja)
        {
            // The list is cleared first, even when ja is null and false is returned, so a failed
            // parse leaves an empty table.
            Clear();


            if (ja != null)
            {
                OnParseStarted();

                // Each element is treated as a JSON object. A T whose Parse reports failure is
                // skipped with a warning, and the rest still load.
                foreach (JSONClass oc in ja)
                {
                    T entity = new T();
                    if (entity.Parse(oc))
                    {
                        base.Add(entity);
                    }
                    else
                    {
                        Helper.LogWarning("Table '" + Table + "' didnt' found any element!");
                    }
                }

                // An empty result only logs a warning. Any non-null array still returns true, so
                // callers must check Count.
                if (Count == 0)
                {
                    Helper.LogWarning("Table '" + Table + "' didnt' found any element!");
                }

                OnParseFinished();

                return true;
            }
            return false;
        }

        public bool Parse(string json)
        {
            if (json != null)
            {
                // Text whose root is not an array reaches Parse as null, which clears the table
                // and returns false.
                JArray ja = JSON.Parse(json) as JArray;

                return Parse(ja);
            }
            return false;
        }
        #endregion

        #region Operations
        public void SetItems(T[] items)
        {
            // Replaces the contents. A null array just empties the table.
            Clear();
            if (items != null)
            {
                base.AddRange(items);
            }
        }

        public void SetItems(List<DbBase> items)
        {
            Clear();
            if (items != null)
            {

                foreach (var item in items)
                {
                    // A direct cast, so an element of another DbBase type throws
                    // InvalidCastException midway and leaves the earlier items in the table.
                    T dBcLItem = (T)item;
                    base.Add(dBcLItem);
                }
            }
        }
        public void SetItems<M>(List<M> items) where M : DbBase
        {
            Clear();
            if (items != null)
            {
                foreach (var item in items)
                {
                    // Uses as, so elements that are not a T are added as null entries instead of
                    // throwing.
                    base.Add(item as T);
                }
            }
        }

        public virtual void OnParseFinished()
        {

        }

        public virtual void OnParseStarted()
        {

        }
        #endregion
    }

    #region TypeConverters

    /// <summary>
    /// Lets TypeDescriptor turn a table into JSON array text and back. It also describes a
    /// parameterless constructor for designer code generation.
    /// </summary>
    public class JSONTableConverter<T, M> : TypeConverter
        where T : DbTable<M>, new()
        where M : DbBase, new()
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            else
                if (destinationType == typeof(string)) return true;

            return base.CanConvertTo(context, destinationType);
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                Type[] param = new Type[0];
                // The descriptor names T's parameterless constructor with no arguments, so
                // generated code creates an empty table.
                System.Reflection.ConstructorInfo ci = typeof(T).GetConstructor(param);
                object[] values = new object[0];
                return new InstanceDescriptor(ci, values);
            }
            else if (destinationType == typeof(string))
            {
                // A direct cast, so a value that is not a T throws. A null value falls through to
                // the base ConvertTo.
                T entity = (T)value;
                if (entity != null)
                {
                    return entity.ToString();
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }


        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A string that does not parse to a JSON array gives an empty table, not null.
            if (value.GetType() == typeof(string))
            {
                T entity = new T();
                string svalue = (string)value;
                JArray oc = JObject.Parse(svalue) as JArray;
                if (oc != null)
                {
                    entity.Parse(oc);
                }
                return entity;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    public class JSONClassConverter<T> : TypeConverter
        where T : DbBase, new()
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            else
                if (destinationType == typeof(string)) return true;

            return base.CanConvertTo(context, destinationType);
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
            {
                Type[] param = new Type[0];
                System.Reflection.ConstructorInfo ci = typeof(T).GetConstructor(param);
                object[] values = new object[0];
                return new InstanceDescriptor(ci, values);
            }
            else
                if (destinationType == typeof(string))
                {
                    // Uses as, so a null or non-T value converts to an empty string instead of
                    // throwing, unlike the table converter.
                    T entity = value as T;
                    if (entity != null)
                    {
                        return entity.ToString();
                    }
                    else
                        return "";
                }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(string))
            {
                string jsonval = (string)value;

                T item = new T();
                JObject json = JSON.Parse(jsonval);
                // JSON that is not an object gives a default-constructed T. For a DbEntity that
                // means a freshly generated id rather than a null result.
                if (json != null && json.AsObject != null)
                {
                    JSONClass jc = json.AsObject;
                    item.Parse(jc);
                }
                return item;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
    #endregion
}
