/*
 * Gives each stored item a fresh GUID string as its "id" on construction, which Parse overwrites
 * when the JSON carries an id.
 */
using System;
using System.ComponentModel;

using Saga.Security;

namespace Saga.Database
{
    public class DbEntity : DbBase
    {
        [Db("id")]
        public SafeString Id { get; set; }

        [Browsable(false)]
        public static string NewGUID
        {
            get
            {
                return Guid.NewGuid().ToString();
            }
        }

        public DbEntity()
        {
            this.Id = NewGUID;
        }
    }
}
