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
					if (value && !mb.onEnableCalled)
					{
						mb.onEnableCalled = true;
						Engine.Send(mb, "OnEnable");
					}
					else if (!value && mb.onEnableCalled)
					{
						mb.onEnableCalled = false;
						Engine.Send(mb, "OnDisable");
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
