// Stand-in of the Unity engine's bridge to Java: AndroidJavaClass/AndroidJavaObject reach the C# stand-ins of the
// Java plug-ins in Android/, found by the JavaClass attribute that names the Java class they stand in for.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine.Android;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal Type type;
		internal object instance;

		internal AndroidJavaObject (object instance) { this.instance = instance; type = instance.GetType (); }
		protected AndroidJavaObject (string className, bool isClass) { type = Find (className); }
		public AndroidJavaObject (string className, params object[] args)
		{
			type = Find (className);
			instance = Activator.CreateInstance (type, args);
		}

		static Type Find (string className)
		{
			Type t = typeof (AndroidJavaObject).Assembly.GetTypes ().FirstOrDefault (x => x.GetCustomAttributes<JavaClassAttribute> ().Any (a =>
				a.Name == className || (a.Name.StartsWith (".") && className.EndsWith (a.Name))));
			if (t == null) throw new Exception ("java.lang.ClassNotFoundException: " + className);
			return t;
		}

		static object Wrap (Type want, object value)
		{
			if (want == typeof (AndroidJavaObject) && value != null && !(value is AndroidJavaObject)) return new AndroidJavaObject (value);
			return value;
		}
		static object[] Unwrap (object[] args) { return args.Select (a => a is AndroidJavaObject j ? (j.instance ?? j) : a).ToArray (); }
		object Invoke (string method, object[] args, bool isStatic)
		{
			// Methods match by name and argument count only, unlike Unity, which picks a Java
			// overload by its argument types.
			MethodInfo m = type.GetMethods ().FirstOrDefault (x => x.Name == method && x.IsStatic == isStatic && x.GetParameters ().Length == args.Length)
				?? type.GetMethods ().FirstOrDefault (x => x.Name == method && x.GetParameters ().Length == args.Length);
			if (m == null) throw new Exception ("java.lang.NoSuchMethodError: " + method);
			return m.Invoke (m.IsStatic ? null : instance, Unwrap (args));
		}

		public void Call (string method, params object[] args) { Invoke (method, args, false); }
		public ReturnType Call<ReturnType> (string method, params object[] args) { return (ReturnType)Wrap (typeof (ReturnType), Invoke (method, args, false)); }
		public ReturnType CallStatic<ReturnType> (string method, params object[] args) { return (ReturnType)Wrap (typeof (ReturnType), Invoke (method, args, true)); }
		public FieldType GetStatic<FieldType> (string field)
		{
			MemberInfo member = type.GetMember (field, BindingFlags.Public | BindingFlags.Static).FirstOrDefault ();
			object value = member is FieldInfo f ? f.GetValue (null) : ((PropertyInfo)member).GetValue (null);
			return (FieldType)Wrap (typeof (FieldType), value);
		}
		/// <summary>
		/// Releases nothing, unlike Unity, which frees the Java reference here.
		/// </summary>
		public void Dispose () { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass (string className) : base (className, true) { }
	}
}
