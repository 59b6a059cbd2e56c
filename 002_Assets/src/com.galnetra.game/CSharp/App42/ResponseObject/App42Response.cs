/*
 * Holds a call's result: a success flag fixed at construction, plus public JSON data and
 * App42Exception fields.
 */
using com.shephertz.app42.paas.sdk.csharp;
using SimpleJSON;

namespace AE{
	public class App42Response{

		public bool Success{ get; private set; }

		public JSONClass data;

		public App42Exception exception;

		public App42Response(bool success, JSONClass data, App42Exception exception){
			Success = success;
			this.data = data;
			this.exception = exception;
		}
	}

}
