using System.ComponentModel;
using Saga.Database;

/// This represents the goblin chest given to you from the backend
[TypeConverter(typeof(JSONClassConverter<GoblinChestResponce>))]
public class GoblinChestResponce : DbBase {
}
