/*
 * Pairs an INativeModule with the JavascriptContext that registered it. The constructor stores
 * both and starts an empty name-to-MethodInfo table, and leaves exportObj unset.
 */
using System;
using System.Collections.Generic;
using Telerik.Javascript.Dirty.v8;
using msclr.interop;
using Telerik.Javascript;
using v8;
using System.Reflection;

namespace Telerik.Javascript
{
	public class ModuleWrapper
	{
		private JavascriptContext context;
		private INativeModule module;
		private unsafe Persistent<v8.Object>* exportObj;
		private Dictionary<String, MethodInfo> methods;

		public ModuleWrapper(INativeModule module, JavascriptContext context)
		{
			this.context = context;
			this.module = module;
			this.methods = new Dictionary<string, MethodInfo>();
		}
	}
}
