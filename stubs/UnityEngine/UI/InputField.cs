// Stand-in for Unity's UnityEngine.UI.InputField: keeps its text and shows it in its text component.
namespace UnityEngine.UI
{
	public class InputField : MonoBehaviour
	{
		[SerializeField]
		private Text m_TextComponent;
		[SerializeField]
		private string m_Text = "";

		public Text textComponent
		{
			get { return m_TextComponent; }
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? "";
				if (m_TextComponent != null)
				{
					m_TextComponent.text = m_Text;
				}
			}
		}
	}
}
