using System.ComponentModel;
using Saga.Database;

/// This represents what the backend is told of the language texts the client has (DBInput "llu")
[TypeConverter(typeof(JSONClassConverter<LangInput>))]
public class LangInput : DbBase {
}
