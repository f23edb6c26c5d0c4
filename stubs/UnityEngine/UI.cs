// Stand-in for the Unity engine: the UI types (UnityEngine.UI) the game's scripts touch. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Color color = Color.white;
		public float fillAmount = 1;
		public Sprite sprite;
	}

	public class Text : Behaviour {
		public string text = "";
		public Color color = Color.white;
	}

	public class Button : Behaviour {
		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent {
			private readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action call) => listeners.Add(call);

			public void Invoke() {
				foreach (Action call in listeners.ToArray()) {
					call();
				}
			}
		}
	}
}
