// Stand-in for Unity's UI controls (Selectable, Button, Slider, Toggle, InputField, ScrollRect): they hold their values and call their listeners.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;

		Graphic m_TargetGraphic;

		// the control's own Image unless another graphic was set
		public Graphic targetGraphic
		{
			get
			{
				if (!m_TargetGraphic) {
					m_TargetGraphic = GetComponent<Image>();
				}
				return m_TargetGraphic;
			}
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		/// <summary>
		/// Only held in this stub; Unity's Slider resizes this rect's anchors as the value changes.
		/// </summary>
		public RectTransform fillRect;
		public float minValue;
		public float maxValue = 1f;
		public SliderEvent onValueChanged = new SliderEvent();

		float m_Value;

		public float value
		{
			get { return Mathf.Clamp(m_Value, minValue, maxValue); }
			set
			{
				float before = this.value;
				m_Value = Mathf.Clamp(value, minValue, maxValue);
				if (before != m_Value) {
					onValueChanged.Invoke(m_Value);
				}
			}
		}
	}

	public class Toggle : Selectable
	{
		/// <summary>
		/// A plain field in this stub: setting it calls no listener, unlike Unity's Toggle, which
		/// raises onValueChanged.
		/// </summary>
		public bool isOn;
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		public OnChangeEvent onValueChange = new OnChangeEvent();

		string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set
			{
				string before = m_Text;
				m_Text = value ?? "";
				if (before != m_Text) {
					onValueChange.Invoke(m_Text);
				}
			}
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public float verticalNormalizedPosition;
	}
}
