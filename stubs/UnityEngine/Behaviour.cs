// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField]
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
				{
					return;
				}
				m_Enabled = value;
				if (!destroyed && awoken && gameObject.activeInHierarchy)
				{
					if (value)
					{
						Lifecycle.Send(this, "OnEnable");
					}
					else
					{
						Lifecycle.Send(this, "OnDisable");
					}
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; }
		}
	}
}
