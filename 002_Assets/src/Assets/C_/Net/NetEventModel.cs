#pragma warning disable 0618

using Saga.Security;
using System.ComponentModel;

namespace Saga.Database.Entities.Net
{
    /// <summary>
    /// Evento de jogo.
    /// </summary>
    public class NetEvent : DbEntity
    {
        /// <summary>
        /// Explicit values fix each command's numeric code regardless of declaration order.
        /// </summary>
        public enum CommandIDs
        {
            SetState = 0,
            DecreaseCooldown = 1,
            ResetLocalEffects = 2,
            ApplyPassiveEffects = 3,
            ApplyActiveEffects = 4,
            SendTurnChanged = 5,
            SendTurnStarted = 6,
        }

        public class NetParam : DbEntity
        {
            [Db("v")]
            public string Value { get; set; }
        }

        [TypeConverter(typeof(JSONTableConverter<NetParamList, NetParam>))]
        public class NetParamList : DbTable<NetParam>
        {
        }

        [Db("cid")]
        public CommandIDs commandId { get; set; }

        [Db("par")]
        public NetParamList values { get; set; }

        /// <summary>
        /// Reuses the entry with a matching Id or appends a new one, so this method never adds a
        /// key twice; the entry is returned for further edits.
        /// </summary>
        public NetParam setParam(string key, string value)
        {
            var p = values.findById(key);
            if (p == null)
            {
                p = new NetParam()
                {
                    Id = key
                };
                values.Add(p);
            }
            p.Value = value;
            return p;
        }

        /// <summary>
        /// The value argument is not used; the lookup is by key alone and returns null when absent.
        /// </summary>
        public NetParam findParam(string key, string value)
        {
            return values.findById(key);
        }

        /// <summary>
        /// A missing key yields defaultValue, which is empty unless given; a stored null Value
        /// comes back as null.
        /// </summary>
        public string getParam(string key, string defaultValue = "")
        {
            var p = values.findById(key);
            if (p != null)
            {
                return p.Value;
            }
            return defaultValue;
        }

        public NetEvent()
        {
            // The list starts non-null, so parameters can be set or read on a freshly built event.
            values = new NetParamList();
        }
    }

    public class NetResponseSuccessEvent : DbBase
    {
        [Db("eid")]
        public string eventId { get; set; }

        public static NetResponseSuccessEvent NewWithEvent(NetEvent e)
        {
            // The acknowledged event's Id is stored in its string form under "eid".
            return new NetResponseSuccessEvent()
            {
                eventId = e.Id.ToString()
            };
        }
    }
}
