// Stands in for the link between a Java class name and its code in the Android player: marks the C# class
// that plays a Java plug-in class reached through AndroidJavaClass / AndroidJavaObject.
// A name starting with "." matches any Java class name that ends with it.
using System;

namespace UnityEngine.Android
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public sealed class JavaClassAttribute : Attribute
	{
		public JavaClassAttribute(string name)
		{
			Name = name;
		}

		/// <summary>The Java class name, or a suffix of it starting with ".".</summary>
		public string Name { get; }
	}
}
