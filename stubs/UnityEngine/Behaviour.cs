// Stand-in for UnityEngine.Behaviour (plain engine stand-in: the enabled flag).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value == enabledFlag)
				{
					return;
				}
				enabledFlag = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awakeCalled && !wasDestroyed && gameObject.activeInHierarchy)
				{
					if (value)
					{
						Engine.Wake(mb);
					}
					else
					{
						Engine.Disable(mb);
					}
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && !ReferenceEquals(gameObject, null) && gameObject.activeInHierarchy; }
		}
	}
}
