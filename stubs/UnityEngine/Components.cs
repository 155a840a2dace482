// Stand-in for Unity's built-in components and assets. Nothing is simulated, rendered or played:
// each holds what is set, as the game's scripts set and read it.
using System;

namespace UnityEngine
{
	public class Texture : Object { }
	public class AudioClip : Object { }
	public class TextAsset : Object { public string text; }

	public class Material : Object
	{
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		bool ownsMaterial;
		internal override void Reset(GameObject gameObject) { base.Reset(gameObject); ownsMaterial = false; }

		// As in Unity, the first use of renderer.material gives this renderer its own copy.
		public Material material
		{
			get
			{
				// The copy keeps the source's name, whereas Unity adds " (Instance)" to the name
				// of a material copied this way.
				if (!ownsMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownsMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownsMaterial = true; }
		}
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionZ = 8, FreezeRotationY = 32 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public float maxAngularVelocity = 7;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// Does nothing here, so torque never changes angularVelocity; in Unity it adds torque to
		/// the body.
		/// </summary>
		public void AddTorque(Vector3 torque) { }
	}

	public enum JointDriveMode { None }
	public enum ConfigurableJointMotion { Free, Locked }

	public struct JointDrive
	{
		public JointDriveMode mode;
		public float positionSpring, positionDamper, maximumForce;
		public override string ToString() { return string.Format("(mode {0}, spring {1}, damper {2}, maximumForce {3})", mode, positionSpring, positionDamper, maximumForce); }
	}

	public struct SoftJointLimit
	{
		public float spring, damper;
		public override string ToString() { return string.Format("(spring {0}, damper {1})", spring, damper); }
	}

	public class ConfigurableJoint : Component
	{
		public Rigidbody connectedBody;
		public JointDrive angularXDrive;
		public Vector3 targetAngularVelocity;
		public SoftJointLimit linearLimit, angularZLimit;
		public ConfigurableJointMotion angularXMotion;
	}

	public class Collider : Component { }

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Transform transform;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public struct Bounds
	{
		public Vector3 size;
	}

	public class Mesh : Object { public Bounds bounds; }

	public class MeshFilter : Component { public Mesh mesh; }

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public float startSpeed;
	}

	public class Camera : Behaviour
	{
		public float nearClipPlane = 0.3f;
		public float fieldOfView = 60;

		// A perspective camera looking down its forward axis.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = 2 * p.z * (float)Math.Tan(fieldOfView * Math.PI / 360);
			float w = h * Screen.width / Screen.height;
			Vector3 local = new Vector3((p.x / Screen.width - .5f) * w, (p.y / Screen.height - .5f) * h, p.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
		public Texture texture;
	}

	public class GUIText : Behaviour { public string text; }

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public AudioClip clip;
		/// <summary>
		/// Nothing is played: the clip's name only goes to the host log, where Unity would start
		/// playback.
		/// </summary>
		public void Play() { if (clip != null && !AudioListener.pause && AudioListener.volume > 0) Host.Log("(sound: " + clip.name + ")"); }
	}

	public static class AudioListener
	{
		public static bool pause;
		public static float volume = 1;
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		// Straight lines between the keys, level before the first and after the last.
		public float Evaluate(float time)
		{
			// Unity shapes each span with the keys' tangents, so its values between keys can
			// differ from these straight lines.
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time <= keys[i].time)
				{
					Keyframe a = keys[i - 1], b = keys[i];
					return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}
}
