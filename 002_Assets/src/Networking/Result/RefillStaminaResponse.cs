using System.ComponentModel;
using Saga.Database;

/// This represents the response given to you from the backend after refilling stamina
[TypeConverter(typeof(JSONClassConverter<RefillStaminaResponse>))]
public class RefillStaminaResponse : DbBase {

	[Db("refilled")]		public bool StaminaRefilled { get; set; } //if the stamina was refilled
	[Db("stm_curr")]		public float StaminaCurrent { get; set; } //stamina the player has now
}
