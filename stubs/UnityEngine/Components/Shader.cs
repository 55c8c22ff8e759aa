// Stand-in for UnityEngine.Shader (plain engine stand-in; a shader is only its name).
namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}
	}
}
