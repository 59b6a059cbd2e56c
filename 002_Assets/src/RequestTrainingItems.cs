/*
 * Holds the training-items response: coin and experience cost tables per level, read from keys
 * "costCoins" and "costExp". The constructor starts both tables empty and sets maxTrainLevel to 1.
 */
using System.ComponentModel;

using AE;
using Saga.Utils;
using Saga.Database;

public class RequestTrainingItems {

	[TypeConverter(typeof(JSONClassConverter<Data>))]
	public class Data : DbBase
	{
		public Data() : base()
		{
			listCoins = new LevelCostList();
			listExp = new LevelCostList();
			maxTrainLevel = 1;
		}

		[Db("costCoins")]
		public LevelCostList listCoins { get; set; }
	
		[Db("costExp")]
		public LevelCostList listExp { get; set; }

		// maxTrainLevel - больше нет на сервере
		[Db("")]
		public int maxTrainLevel { get; set; }
	}
}
