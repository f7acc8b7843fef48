// Stand-in for Unity's UnityEngine.UI.Text: a uGUI label that keeps its text (not drawn).
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField]
		private string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
