// Stands in for Unity's small services: Debug, Application, Screen, Input, attributes, enums.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		static readonly bool s_Verbose = Environment.GetEnvironmentVariable("UNITY_LOG") == "1";
		static void Write(LogType type, string text, string stack)
		{
			// Only errors and exceptions are printed unless UNITY_LOG is "1", though the log
			// callback still gets every message; Unity logs every message.
			if (type == LogType.Error || type == LogType.Exception || s_Verbose) Console.Error.WriteLine(text + (type == LogType.Exception && stack != null ? "\n" + stack : ""));
			try { Application.s_LogCallback?.Invoke(text, stack ?? "", type); }
			catch (Exception ex) { Console.Error.WriteLine("log callback failed: " + ex.Message); }
		}
		public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", null);
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", null);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", null);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23, Thai = 38 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback s_LogCallback;
		public static void RegisterLogCallback(LogCallback handler) => s_LogCallback = handler;
		public static int loadedLevel => Host.LoadedLevel;
		public static string loadedLevelName => Host.LoadedLevelName;
		public static bool isLoadingLevel => Host.IsLoadingLevel;
		public static bool isPlaying => true;
		public static void LoadLevel(int index) => Host.RequestLoad(index, null);
		public static void LoadLevel(string name) => Host.RequestLoad(name, null);
		public static AsyncOperation LoadLevelAsync(int index) { AsyncOperation op = new AsyncOperation(); Host.RequestLoad(index, op); return op; }
		public static AsyncOperation LoadLevelAsync(string name) { AsyncOperation op = new AsyncOperation(); Host.RequestLoad(name, op); return op; }
		public static void Quit() => Host.Quit();
		/// <summary>
		/// The prefs file's folder; Unity gives the platform's per-app data folder.
		/// </summary>
		public static string persistentDataPath => System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Host.PrefsPath));
		/// <summary>
		/// Settable, and Korean unless changed; Unity reads it, read-only, from the device.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Korean;
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 and settable; in Unity both are read-only and give the real screen.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Input
	{
		/// <summary>
		/// No input ever arrives, unlike Unity, which reports the real mouse, keys and buttons.
		/// </summary>
		public static Vector3 mousePosition => Vector3.zero;
		public static bool anyKeyDown => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static bool GetButtonUp(string buttonName) => false;
		public static bool GetKeyDown(KeyCode key) => false;
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
	}

	public enum TextAlignment { Left, Center, Right }
	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => false;
	}

	public class TouchScreenKeyboard
	{
		public string text { get; set; }
		public bool done { get; set; }
		/// <summary>
		/// Already done, with the given text; Unity shows a keyboard and is done only when the user
		/// finishes.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type) => new TouchScreenKeyboard { text = text ?? "", done = true };
	}
	public enum TouchScreenKeyboardType { Default = 0, NumberPad = 4 }

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => default(T);
		public void Call(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T);
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Caching
	{
		public static bool ready => true;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
