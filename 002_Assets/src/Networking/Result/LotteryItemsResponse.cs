using System.ComponentModel;
using Saga.Database;

/// This represents the lottery chests given to you from the backend
[TypeConverter(typeof(JSONClassConverter<LotteryItemsResponse>))]
public class LotteryItemsResponse : DbBase {
}
