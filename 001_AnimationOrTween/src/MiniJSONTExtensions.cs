using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class extends Hashtable, Dictionary and string, adding easy methods to convert an IDictionary representation to a json string or
/// a Hashtable using the MiniJSONT decoder. Here is a sample on how to use it:
/// <para></para>
/// var jsonConfig = "{ "speed": 100.1, "time": 10, "name": "kaka", "list": [2,4,6], "onFire": true, "onWater": false}";
/// var config = jsonConfig.hashtableFromJsonT();
/// <para></para>
/// var someFloat = (float)config["speed"];
/// string someString = (string)config["name"];
/// bool someBool = (bool)config["onFire"];
/// <para></para>
/// Here is a more complex example
/// <para/>
/// var hash = new Hashtable();
/// <para/>
/// var array = new ArrayList();
/// var h1 = new Hashtable();
/// h1["health"] = 100;
/// h1["ammo"] = 15;
/// <para/>
/// var h2 = new Hashtable();
/// h2["health"] = 100;
/// h2["ammo"] = 30;
/// <para/>
/// array.Add( h1 );
/// array.Add( h2 );
/// <para/>
/// hash["guns"] = array;
/// hash["numPlayers"] = 10;
/// hash["gameMode"] = "deathmatch";
/// <para/>
/// var json = hash.toJsonT();
/// Debug.Log( "game config: " + json );
/// </summary>
public static class MiniJSONTExtensions
{
	/// <summary>
	/// Encodes through the same MiniJSONT encoder as the Dictionary overload, so both produce the
	/// same JSON layout.
	/// </summary>
	public static string toJsonT( this Hashtable obj )
	{
		return MiniJSONT.jsonEncode( obj );
	}
	public static string toJsonT( this Dictionary<string, string> obj )
	{
		return MiniJSONT.jsonEncode( obj );
	}

	/// <summary>
	/// Returns null when the decoded JSON is not an array, because "as" yields null on a type
	/// mismatch instead of throwing.
	/// </summary>
	public static ArrayList arrayListFromJsonT( this string json )
	{
		return MiniJSONT.jsonDecode( json ) as ArrayList;
	}

	/// <summary>
	/// Returns null when the decoded JSON is not an object, for example when the top-level value is
	/// an array or a number.
	/// </summary>
	public static Hashtable hashtableFromJsonT( this string json )
	{
		return MiniJSONT.jsonDecode( json ) as Hashtable;
	}
}
