#region Header
/**
 * JsonKeyValuePair.cs
 *   定义可以为存储JsonData添加key值的结构.
 *
 *对于 json 拥有对象对array，可以给每个项添加key，这些作为JsonData读取出来之后，任然使用key去访问它
 **/
#endregion



namespace LitJson
{
	/// <summary>
	/// Pairs a JsonData value with a string key. Both are stored as given, with no checks on
	/// either, and both can be replaced later through the Value and Key setters.
	/// </summary>
	public class JsonKeyValuePair
	{
		private JsonData data;
		private string key;

		public JsonKeyValuePair(string key, JsonData data)
		{
			this.key = key;
			this.data = data;
		}

		public JsonData Value
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
			}
		}
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
		}

	}

}
