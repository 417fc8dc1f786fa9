// Loader stand-in: a plain replacement for the parts of the plug-in loader that a plug-in uses, and for the step
// that loads a plug-in assembly: each [BepInPlugin] class in it is created on an object of its own, so its Awake runs.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin(string guid, string name, string version) : Attribute
{
	public readonly string GUID = guid;
	public readonly string Name = name;
	public readonly string Version = version;
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
}

public static class PluginLoader
{
	public static BaseUnityPlugin[] Load(string assemblyPath) => Assembly.LoadFrom(assemblyPath).GetTypes()
		.Where(type => type.IsDefined(typeof(BepInPlugin)) && typeof(BaseUnityPlugin).IsAssignableFrom(type))
		.Select(type => (BaseUnityPlugin)new GameObject(type.Name).AddComponent(type))
		.ToArray();
}
