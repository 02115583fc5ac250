// Stand-in for Unity's built-in components (Camera, Animation, Animator, AudioSource, Renderer, Collider, ParticleSystem,
// TextMesh): nothing renders or plays here, so they hold their state and let the code run.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; }
		public Rect rect { get; set; }
		public int cullingMask { get; set; }
		public float depth { get; set; }

		public Camera()
		{
			orthographicSize = 5f;
			rect = new Rect(0f, 0f, 1f, 1f);
			cullingMask = -1;
		}

		float PixelHeight { get { return Screen.height * rect.height; } }
		float PixelWidth { get { return Screen.width * rect.width; } }
		float UnitsPerPixel { get { return orthographicSize * 2f / PixelHeight; } }

		// orthographic projection around the camera's position
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The stub always projects orthographically and ignores the camera's rotation, unlike
			// Unity, which also handles perspective and rotated cameras. Here z is only offset by
			// the camera's z.
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width * rect.x - PixelWidth * 0.5f) * UnitsPerPixel,
				c.y + (p.y - Screen.height * rect.y - PixelHeight * 0.5f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + PixelWidth * 0.5f + Screen.width * rect.x,
				(p.y - c.y) / UnitsPerPixel + PixelHeight * 0.5f + Screen.height * rect.y, p.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			return ScreenToWorldPoint(new Vector3(Screen.width * rect.x + p.x * PixelWidth, Screen.height * rect.y + p.y * PixelHeight, p.z));
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
	}

	public class AnimationState
	{
		public float length { get; internal set; }
	}

	// legacy animation: the clips' art is missing, so every clip is blank (length 0) and plays at once
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		AnimationClip _clip;

		public AnimationClip clip
		{
			get
			{
				if (_clip == null)
					_clip = new AnimationClip() { name = name };
				return _clip;
			}
			set { _clip = value; }
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				if (!_states.TryGetValue(name, out state))
					_states[name] = state = new AnimationState();
				return state;
			}
		}

		public bool Play() { return true; }
		public bool Play(string animation) { return true; }

		public void Stop()
		{
		}
	}

	public struct AnimatorStateInfo
	{
		/// <summary>
		/// The length is always 0 here, unlike Unity, which reports the length of the current
		/// state.
		/// </summary>
		public float length { get { return 0f; } }
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController _controller;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get
			{
				if (_controller == null)
					_controller = new RuntimeAnimatorController() { name = name, animationClips = new AnimationClip[] { new AnimationClip() { name = name } } };
				return _controller;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
		}

		public void SetTrigger(string name)
		{
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; }
		public AudioSource() { volume = 1f; }

		/// <summary>
		/// Play, PlayOneShot and Stop do nothing in this stub, unlike Unity, where they start and
		/// stop audio.
		/// </summary>
		public void Play() { }
		public void PlayOneShot(AudioClip clip) { }
		public void Stop() { }
	}

	public class Renderer : Component
	{
		Material _material;

		public bool enabled { get; set; }
		public int sortingOrder { get; set; }

		public Renderer() { enabled = true; }

		public Material material
		{
			get
			{
				if (_material == null)
					_material = new Material() { name = name };
				return _material;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Collider : Component
	{
		public bool enabled { get; set; }

		public Collider() { enabled = true; }
	}

	public class BoxCollider : Collider, ICopyState
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		void ICopyState.CopyStateTo(Component target)
		{
			BoxCollider box = (BoxCollider)target;
			box.center = center;
			box.size = size;
		}
	}

	public class ParticleSystem : Component
	{
		public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
		{
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
	}
}
