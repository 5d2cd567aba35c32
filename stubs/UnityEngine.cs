// Stand-in for the Unity engine, the host that loads these scripts (no registry serves it): only the members that
// src/ uses, and one member that isn't Unity's, Application.RunFrame, the host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class HideInInspector : Attribute { }

	public class GameObject
	{
		public string name;
		public bool activeSelf { get; private set; } = true;
		internal List<Component> m_Components = new List<Component> ();

		public GameObject (string _Name)
		{
			name = _Name;
			SceneManager.m_Objects.Add (this);
		}

		public static GameObject Find (string _Name) => SceneManager.m_Objects.Find (Object => Object.activeSelf && Object.name == _Name);

		public void SetActive (bool _IsActive) => activeSelf = _IsActive;

		public T GetComponent<T> () => m_Components.OfType<T> ().FirstOrDefault ();

		public T AddComponent<T> () where T : Component, new ()
		{
			T Added = new T { gameObject = this };
			m_Components.Add (Added);
			return Added;
		}
	}

	public class Component
	{
		public GameObject gameObject { get; internal set; }

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class MonoBehaviour : Component
	{
		private List<IEnumerator> m_Coroutines = new List<IEnumerator> ();
		private bool m_Started;

		public void StartCoroutine (IEnumerator _Routine)
		{
			if (_Routine.MoveNext ())
				m_Coroutines.Add (_Routine);
		}

		internal void RunFrame ()
		{
			if (!m_Started) {
				m_Started = true;
				Call ("Start");
			}
			Call ("Update");
			foreach (IEnumerator Routine in m_Coroutines.ToList ())
				if (!(Routine.Current is WaitForSeconds Wait && (Wait.m_Seconds -= Time.deltaTime) > 0) && !Routine.MoveNext ())
					m_Coroutines.Remove (Routine);
		}

		private void Call (string _Method) => GetType ().GetMethod (_Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, BindingFlags.DoNotWrapExceptions, null, null, null);
	}

	public class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds (float _Seconds) => m_Seconds = _Seconds;
	}

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate = 60;
		public static string productName = "Slots";
		public static string bundleIdentifier = "com.company.slots";
		/// <summary>
		/// Unity's persistentDataPath is a read-only property; here it is a settable field, created
		/// at startup under the local application data folder.
		/// </summary>
		public static string persistentDataPath = Directory.CreateDirectory (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), productName)).FullName;
		public static NetworkReachability internetReachability = NetworkInterface.GetIsNetworkAvailable () ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		public static event Action quitting;

		/// <summary>
		/// Unity's Quit ends the player; here it only prints and raises quitting, and the process
		/// keeps running until the caller stops its frame loop.
		/// </summary>
		public static void Quit ()
		{
			Console.WriteLine ("Application.Quit");
			quitting?.Invoke ();
		}

		public static void RunFrame ()
		{
			// Fixed at 1/targetFrameRate on every frame here, while Unity measures the real frame
			// time.
			Time.deltaTime = 1f / targetFrameRate;
			foreach (GameObject Object in SceneManager.m_Objects.ToList ())
				foreach (MonoBehaviour Behaviour in Object.m_Components.OfType<MonoBehaviour> ().ToList ())
					if (Object.activeSelf && SceneManager.m_Objects.Contains (Object))
						Behaviour.RunFrame ();
		}
	}

	public static class Time { public static float deltaTime; }

	public static class QualitySettings { public static int vSyncCount; }

	public static class Screen { public static int sleepTimeout; }

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Debug
	{
		public static void Log (object _Message) => Console.WriteLine (_Message);
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float _X, float _Y) => (x, y) = (_X, _Y);

		public static Vector2 operator - (Vector2 _A, Vector2 _B) => new Vector2 (_A.x - _B.x, _A.y - _B.y);

		public static Vector2 Lerp (Vector2 _A, Vector2 _B, float _T) => new Vector2 (_A.x + (_B.x - _A.x) * _T, _A.y + (_B.y - _A.y) * _T);

		public static float SqrMagnitude (Vector2 _Vector) => _Vector.x * _Vector.x + _Vector.y * _Vector.y;
	}

	public static class Mathf
	{
		public static float Min (float _A, float _B) => Math.Min (_A, _B);
	}

	public class Camera : Component { public float aspect; }

	public class RectTransform : Component { public Vector2 anchoredPosition; }

	public class Canvas : Component { }

	public class AudioClip { public string name; }

	// No sound device: a clip played prints its name.
	public class AudioSource : Component
	{
		/// <summary>
		/// Always false here; Unity reports true while a clip plays.
		/// </summary>
		public bool isPlaying => false;

		public void PlayOneShot (AudioClip _Clip) => Console.WriteLine ("PlayOneShot " + _Clip.name);
	}

	public class Animator : Component
	{
		public void SetTrigger (string _Name) => Console.WriteLine (gameObject.name + " SetTrigger " + _Name);
	}
}

namespace UnityEngine.UI
{
	public class Image : Component { }

	public class Text : Component { public string text; }

	public class Button : Component { public bool interactable = true; }

	public class ScrollRect : Component { public RectTransform content; }
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.Component { public string text; }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public string name; }

	public static class SceneManager
	{
		internal static List<GameObject> m_Objects = new List<GameObject> ();
		private static Scene m_ActiveScene;

		public static Scene GetActiveScene () => m_ActiveScene;

		public static void LoadScene (string _Name)
		{
			Console.WriteLine ("LoadScene " + _Name);
			m_ActiveScene.name = _Name;
			// Switches the active scene at once, while Unity completes LoadScene on the next
			// frame.
			m_Objects.Clear ();
		}
	}
}
