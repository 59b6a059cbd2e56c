using System.ComponentModel;
using Saga.Database;

/// This represents the response given to you from the backend after asking for a forgotten password
[TypeConverter(typeof(JSONClassConverter<ForgotPasswordResponse>))]
public class ForgotPasswordResponse : DbBase {
}
