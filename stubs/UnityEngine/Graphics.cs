// Stand-in for the Unity engine: the rendering classes as plain holders of what the scripts set and read
// (Renderer, Material, Shader, Texture, Texture2D, RenderTexture, Mesh, MeshFilter, Camera, GUITexture, GUIText,
// GUI, ParticleSystem, AnimationCurve). Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB4444 = 2,
		ARGB32 = 5
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2
	}

	public class Shader : Object
	{
		internal Shader(string name)
		{
			this.name = name;
		}

		// Every shader name is known to the stand-in.
		public static Shader Find(string name)
		{
			return new Shader(name);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		Shader shaderValue;
		Texture mainTextureValue;
		Color colorValue = Color.white;
		internal Renderer owner;

		internal Material()
		{
		}

		public Shader shader
		{
			set { shaderValue = value; }
		}

		public Texture mainTexture
		{
			set { mainTextureValue = value; }
		}

		public Color color
		{
			set { colorValue = value; }
		}

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		internal override Object CloneAsset()
		{
			Material copy = new Material();
			copy.name = name;
			copy.shaderValue = shaderValue;
			copy.mainTextureValue = mainTextureValue;
			copy.colorValue = colorValue;
			foreach (KeyValuePair<string, float> f in floats)
				copy.floats[f.Key] = f.Value;
			return copy;
		}
	}

	public class Texture : Object
	{
		internal int widthValue;
		internal int heightValue;

		public int width { get { return widthValue; } }

		public int height { get { return heightValue; } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			widthValue = width;
			heightValue = height;
			pixels = new Color[width * height];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < widthValue && y < heightValue)
				pixels[y * widthValue + x] = color;
		}

		public void Apply()
		{
		}

		// Takes the size from a PNG or JPEG image; the pixels are not decoded. False when the data is no image.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize(data, out w, out h))
				return false;
			widthValue = w;
			heightValue = h;
			pixels = new Color[w * h];
			return true;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null)
				return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1];
					int length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}

	public class RenderTexture : Texture
	{
		internal RenderTexture(int width, int height)
		{
			widthValue = width;
			heightValue = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
		{
			return new RenderTexture(width, height);
		}
	}

	public class Mesh : Object
	{
		Vector2[] uvValue = new Vector2[0];
		Vector3[] verticesValue = new Vector3[0];

		public Vector2[] uv
		{
			get { return (Vector2[])uvValue.Clone(); }
			set { uvValue = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		// Set by the stand-ins that build meshes (e.g. sprites); Renderer.bounds is taken from them.
		public Vector3[] vertices
		{
			get { return (Vector3[])verticesValue.Clone(); }
			set { verticesValue = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}
	}

	public class MeshFilter : Component
	{
		Mesh mesh;

		public Mesh sharedMesh
		{
			get
			{
				if ((object)mesh == null)
					mesh = new Mesh();
				return mesh;
			}
		}
	}

	public class Renderer : Component
	{
		Material materialValue;

		// The renderer's own material: one taken over from another renderer (e.g. by Instantiate) is copied
		// first, so that changing it leaves the other renderer's alone.
		public Material material
		{
			get
			{
				if ((object)materialValue == null)
				{
					materialValue = new Material();
					materialValue.owner = this;
				}
				else if ((object)materialValue.owner != (object)this)
				{
					materialValue = (Material)materialValue.CloneAsset();
					materialValue.owner = this;
				}
				return materialValue;
			}
			set
			{
				materialValue = value;
				if ((object)value != null && (object)value.owner == null)
					value.owner = this;
			}
		}

		// The world box around the vertices of the object's mesh; an empty box at the object's position
		// when it has none.
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				MeshFilter filter = GetComponent<MeshFilter>();
				Vector3[] vertices = filter == null ? new Vector3[0] : filter.sharedMesh.vertices;
				if (vertices.Length == 0)
					return new Bounds(t.position, Vector3.zero);
				Bounds b = new Bounds(t.TransformPoint(vertices[0]), Vector3.zero);
				for (int i = 1; i < vertices.Length; i++)
					b.Encapsulate(t.TransformPoint(vertices[i]));
				return b;
			}
		}
	}

	public class Camera : Behaviour
	{
		RenderTexture target;
		int cullingMaskValue = -1;
		TransparencySortMode sortMode;

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in Host.FindAll(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		public RenderTexture targetTexture
		{
			get { return target; }
			set { target = value; }
		}

		public int cullingMask
		{
			get { return cullingMaskValue; }
			set { cullingMaskValue = value; }
		}

		public TransparencySortMode transparencySortMode
		{
			set { sortMode = value; }
		}

		// A ray along the camera's view through the screen point, one world unit per pixel from the centre.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Vector3 offset = new Vector3(position.x - Screen.width / 2f, position.y - Screen.height / 2f, 0f);
			return new Ray(t.position + t.rotation * offset, t.rotation * Vector3.forward);
		}

		// Nothing is drawn.
		public void Render()
		{
		}
	}

	public class GUITexture : Behaviour
	{
		Color colorValue = Color.gray;
		Rect inset;
		Texture textureValue;

		public Color color
		{
			get { return colorValue; }
			set { colorValue = value; }
		}

		public Rect pixelInset
		{
			get { return inset; }
			set { inset = value; }
		}

		public Texture texture
		{
			set { textureValue = value; }
		}
	}

	public class GUIText : Behaviour
	{
		Material materialValue;
		string textValue;

		public Material material
		{
			get
			{
				if ((object)materialValue == null)
					materialValue = new Material();
				return materialValue;
			}
		}

		public string text
		{
			set { textValue = value; }
		}
	}

	// Immediate-mode drawing: nothing is drawn.
	public static class GUI
	{
		static Color colorValue = Color.white;

		public static Color color
		{
			set { colorValue = value; }
		}

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	// Plays nothing; only whether it is playing is kept.
	public class ParticleSystem : Component
	{
		bool playing;

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public bool IsAlive()
		{
			return playing;
		}
	}

	public class AnimationCurve
	{
		public AnimationCurve()
		{
		}
	}
}
