using System.ComponentModel;
using Saga.Database;

/// This represents the stamina given to you from the backend
[TypeConverter(typeof(JSONClassConverter<StaminaResponse>))]
public class StaminaResponse : DbBase {

	[Db("stm_curr")]		public float staminaCurrent { get; set; } //stamina the player has now
}
