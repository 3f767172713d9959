/*
 * Lets a class carry a JSExternal name and publishes each of its public methods as a JavaScript
 * stub under Ext.<name>, built with reflection. Each stub forwards its arguments to
 * AddExternalCall with the object and method names. The constructor reads Name from the attribute,
 * and RegisterExtJS uses it afterwards.
 */
using System;

namespace PixelJS.Externals{
	public class JSExternal : Attribute{
		string pName;
		public JSExternal (string Name){
			pName = Name;
		}
		public string Name {
			get{ return pName; }
		}
	}
	
	[JSExternal ("Base")]
	public class JSExternalBase {
		protected internal PixelJS pixelJS;
		protected internal string Name = "";
		public JSExternalBase(PixelJS pxJS){
			pixelJS = pxJS;
			// With inherit true, a subclass without its own attribute gets the "Base" name from
			// JSExternalBase.
			object[] oAttr = this.GetType().GetCustomAttributes(typeof(JSExternal), true);
			if (oAttr.Length > 0){
				JSExternal jExt = (JSExternal)oAttr[0];
				Name = jExt.Name;
			}
		}
		
		public void RegisterExtJS(){
			// GetMethods also returns inherited public methods such as ToString and RegisterExtJS,
			// so they get stubs too.
			System.Reflection.MethodInfo[] oMethods = this.GetType().GetMethods();
			pixelJS.jsCont.Run("Ext."+Name+" = [];");
			
			foreach(System.Reflection.MethodInfo oMeth in oMethods) {
				string oMethJS = "Ext."+Name+"."+oMeth.Name+" = function(";
				System.Reflection.ParameterInfo[] oParams = oMeth.GetParameters();
				string oJSParams = "";
				foreach(System.Reflection.ParameterInfo oParam in oParams){
					oJSParams = oJSParams + oParam.Name + ", ";
				}
				// For parameters a and b, this turns "a, b, " into "a, b".
				if (oJSParams.EndsWith(", "))
					oJSParams = oJSParams.Substring(0, oJSParams.Length-2);
				
				oMethJS = oMethJS + oJSParams;
				oMethJS = oMethJS + ") { AddExternalCall('"+Name+"', '"
					+oMeth.Name+"', ["+oJSParams+"]); }\n";
				pixelJS.jsCont.Run(oMethJS);
			}
		}
	}
}
