// Stand-in for UnityEngine.Renderer (plain engine stand-in; keeps materials, draws nothing).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		// A renderer with no material reads a blank default one.
		public Material sharedMaterial
		{
			get
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[] { new Material { name = "Default-Material" } };
				return m_Materials[0];
			}
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		// As in the engine, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (sharedMaterial == null)
					return null;
				return Own(0);
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < m_Materials.Length; i++)
					result[i] = Own(i);
				return result;
			}
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// The mesh's box moved into the world; a point at the object's position without a mesh.
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null)
					return Collider.WorldBounds(transform, filter.sharedMesh.bounds.center, filter.sharedMesh.bounds.size);
				return new Bounds(transform.position, Vector3.zero);
			}
		}

		Material Own(int index)
		{
			Material m = m_Materials[index];
			if (m != null && m.owner != this)
			{
				m = new Material(m);
				m.name = m_Materials[index].name + " (Instance)";
				m.owner = this;
				m_Materials[index] = m;
			}
			return m;
		}
	}
}
