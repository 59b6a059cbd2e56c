using System.ComponentModel;
using Saga.Database;

/// This represents the language texts given to you from the backend
[TypeConverter(typeof(JSONClassConverter<LangOutput>))]
public class LangOutput : DbBase {
}
