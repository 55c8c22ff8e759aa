// Stand-in for UnityEngine.Material (plain engine stand-in; keeps its values, draws nothing).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		// The renderer that made this copy through Renderer.material, if any.
		internal Renderer owner;

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Vector2 mainTextureScale { get; set; } = Vector2.one;
		public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
		public int renderQueue { get; set; } = 2000;

		// Resources makes blank materials; a blank one uses the standard shader.
		public Material()
		{
			shader = Shader.Find("Standard");
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTextureScale = source.mainTextureScale;
			mainTextureOffset = source.mainTextureOffset;
			renderQueue = source.renderQueue;
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		public Texture mainTexture
		{
			get
			{
				Texture t;
				m_Textures.TryGetValue("_MainTex", out t);
				return t;
			}
			set { m_Textures["_MainTex"] = value; }
		}

		public void SetTexture(string name, Texture value)
		{
			m_Textures[name] = value;
		}

		// Property ids are kept apart from names; nothing maps one to the other here.
		public void SetTexture(int nameID, Texture value)
		{
			m_Textures["#" + nameID.ToString(CultureInfo.InvariantCulture)] = value;
		}

		public bool HasProperty(string name)
		{
			return name == "_Color" || name == "_MainTex" || m_Textures.ContainsKey(name);
		}
	}
}
