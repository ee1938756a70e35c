// Stand-in for NGUI (the Unity interface library): input widgets (UIButton, UIToggle, UIInput) and
// EventDelegate, the "call this method of that component" entry of their notification lists.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;
	public object[] parameters;

	public EventDelegate() { parameters = new object[0]; }

	// e.g. button.onClick.Add(new EventDelegate(controller, "BackButtonHandler"))
	public EventDelegate(MonoBehaviour target, string methodName, params object[] parameters)
	{
		this.target = target;
		this.methodName = methodName;
		this.parameters = parameters ?? new object[0];
	}

	// Calls the method (public or private) with the given arguments.
	public void Execute()
	{
		if (target == null) return;
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != methodName || m.GetParameters().Length != parameters.Length) continue;
				try
				{
					m.Invoke(target, parameters);
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return;
			}
		}
		Debug.LogWarning("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	// Setting it shows the sprite on this object's UISprite.
	public string normalSprite
	{
		set
		{
			UISprite s = GetComponent<UISprite>();
			if (s != null) s.spriteName = value;
		}
	}

	private void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}

	internal override bool AcceptsInput() { return isEnabled; }

	internal override string Describe()
	{
		return UIWidget.IsHidden(gameObject) ? null : "[button] " + (isEnabled ? "enabled" : "disabled");
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	private bool mValue;

	// A change notifies onChange (e.g. ItemStageSelectController.ChangeToggleStatus).
	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	private void OnClick() { value = !value; }

	internal override string Describe() { return "toggle " + (mValue ? "on" : "off"); }
}

public class UIInput : MonoBehaviour
{
	public string value = string.Empty;

	private void OnPlayerType(string text) { value = text ?? string.Empty; }

	internal override string Describe() { return "input \"" + value + "\""; }
}
