/*
 * Returns true for any build that is not the web player. The web player passes only when its
 * lowercased source value and absolute URL match the fixed expected values.
 */
using UnityEngine;

public static class WebUtils 
{
	public static bool WebUrlCheck()
	{
		if(!Application.isWebPlayer)
			return true;
		
		string abs = Application.absoluteURL.ToLower();
		string src = Application.srcValue.ToLower();
		
		if(src != "web.unity3d")
			return false;
		
		if(abs != "http://studio.example/demo/0.9/web.unity3d" &&
			abs != "http://www.studio.example/demo/0.9/web.unity3d")
			return false;
		
		return true;
		
	}
}
