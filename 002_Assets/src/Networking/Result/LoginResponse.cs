using System.ComponentModel;
using Saga.Database;

/// This represents the response given to you from the backend after logging in to an account
[TypeConverter(typeof(JSONClassConverter<LoginResponse>))]
public class LoginResponse : DbBase {
}
