/*
 * Drives an NGUI dropdown. OpenPopupClick toggles the popup; on opening it rebuilds one element
 * per ElementStrings entry from a template prefab and snapshots every active object under the
 * parent. Update hides the popup as soon as the UI selection leaves that snapshot. ElementClick
 * stores the chosen text and raises OnElementSelected. Visibility is simply the active state of
 * the background widget.
 */
namespace FatalFight.GUI
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	using JetBrains.Annotations;

	using UnityEngine;

	/// <summary>
	/// Скроллящийся NGUI попап список
	/// </summary>
	internal class ScrollablePopupList : MonoBehaviour
	{
		#region Event

		/// <summary>
		/// Raised only from ElementClick, after CurrentValue is updated and the popup is hidden.
		/// Setting CurrentValue directly does not raise it.
		/// </summary>
		public event Action<string> OnElementSelected;

		#endregion

		#region Fields

		[UsedImplicitly] [SerializeField] private UILabel _currentLabel;
		[UsedImplicitly] [SerializeField] private UIGrid _grid;
		[UsedImplicitly] [SerializeField] private UIScrollView _scrollView;
		[UsedImplicitly] [SerializeField] private GameObject _elementPrefab;
		[UsedImplicitly] [SerializeField] private UIWidget _background;
		private readonly List<GameObject> _elements = new List<GameObject>();
		private HashSet<GameObject> _childs = new HashSet<GameObject>();

		private string _startingValue = string.Empty;
		private List<string> _elementStrings = new List<string>();

		#endregion

		#region Properties

		public List<string> ElementStrings
		{
			get
			{
				return _elementStrings;
			}
			set
			{
				_elementStrings = value;
			}
		}

		public string CurrentValue
		{
			get
			{
				return _startingValue;
			}
			set
			{
				// The setter writes both the backing field and the label, so the label always
				// shows the last assigned value.
				_startingValue = _currentLabel.text = value;
			}
		}

		private bool Visible
		{
			get
			{
				return this._background.gameObject.activeSelf;
			}
			set
			{
				this._background.gameObject.SetActive(value);
			}
		}

		#endregion
		#region Core

		private void Awake()
		{
			// The popup starts closed until its first click.
			this.Visible = false;
		}

		private void Update()
		{
			if(!this._childs.Contains(UICamera.selectedObject))
			{
				this.Visible = false;
			}
		}
		#endregion
		#region Events

		[UsedImplicitly]
		public void OpenPopupClick()
		{
			if(this.Visible)
			{
				this.Visible = false;
			}
			else
			{
				// Elements from the previous opening are destroyed before the rebuild.
				foreach(GameObject element in this._elements)
				{
					UnityEngine.Object.Destroy(element);
				}

				// The template is activated only while cloning, so the clones come out active.
				this._elementPrefab.SetActive(true);
				foreach(string str in this.ElementStrings)
				{
					GameObject go = NGUITools.AddChild(this._grid.gameObject, this._elementPrefab);
					this._elements.Add(go);
					PopupListElement element = go.GetComponent<PopupListElement>();
					element.Text = str;
				}

				// Deactivating the template again keeps it from showing as an extra item.
				this._elementPrefab.SetActive(false);
				this._background.gameObject.SetActive(true);
				// Lays the grid out immediately and also flags another reposition pass.
				this._grid.Reposition();
				this._grid.repositionNow = true;
				// The snapshot is taken after the new elements exist, so selecting one of them
				// does not close the popup in Update.
				List<GameObject> childs =
					this.transform.parent.GetComponentsInChildren<Transform>(false).Select(t => t.gameObject).ToList();
				this._childs = new HashSet<GameObject>(childs);
				StartCoroutine(ResetScrollPosCoroutine());
			}
		}

		/// <summary>
		/// Repeats the reset over three consecutive frames, so the scroll position is reset again
		/// after the grid's deferred layout.
		/// </summary>
		private IEnumerator ResetScrollPosCoroutine()
		{
			_scrollView.ResetPosition();
			yield return null;
			_scrollView.ResetPosition();
			yield return null;
			_scrollView.ResetPosition();
		}

		[UsedImplicitly]
		public void ElementClick()
		{
			// UIButton.current identifies which clicked element fired the event, and that element
			// must carry a PopupListElement.
			PopupListElement element = UIButton.current.GetComponent<PopupListElement>();
			this.CurrentValue = element.Text;
			this.Visible = false;
			if(this.OnElementSelected != null)
			{
				this.OnElementSelected(element.Text);
			}
		}
		#endregion
	}
}
