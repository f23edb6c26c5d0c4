// The host's commands, one a line: wait S, tap X Y, drag X1 Y1 X2 Y2, click NAME, show, quit. They run
// frames and turn input into the taps and button clicks a player makes; show prints what the screen holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Shell {
	private const int DRAG_FRAMES = 5;
	private readonly TextWriter output;
	private int playedShown;

	/// <summary>Boots the scene VELRONIX with resources from the program's folder and saves in saveFolder.</summary>
	public Shell(string saveFolder, TextWriter output) {
		this.output = output;
		Engine.Reset();
		Engine.resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Directory.CreateDirectory(saveFolder);
		Application.persistentDataPath = saveFolder;
		Time.deltaTime = 1f / 60f;
		AudioSource.played.Clear();
		Prefabs.Register();
		Scenes.Register();
		Engine.LoadScene("VELRONIX");
	}

	public bool Quit => Engine.quitRequested;

	/// <summary>Runs one command; false once the game has quit or was told to.</summary>
	public bool Execute(string line) {
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return !Quit;
		}
		float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : 0).ToArray();
		switch (words[0]) {
			case "wait":
				Frames((int)Math.Round(numbers[0] * 60));
				break;
			case "tap":
				Mouse(numbers[0], numbers[1], true);
				Mouse(numbers[0], numbers[1], false);
				break;
			case "drag":
				for (int i = 0; i <= DRAG_FRAMES; i++) {
					float t = (float)i / DRAG_FRAMES;
					Mouse(numbers[0] + (numbers[2] - numbers[0]) * t, numbers[1] + (numbers[3] - numbers[1]) * t, true);
				}
				Mouse(numbers[2], numbers[3], false);
				break;
			case "click":
				Click(words.Length > 1 ? words[1] : "");
				break;
			case "show":
				output.Write(Show());
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + words[0]);
				break;
		}
		return !Quit;
	}

	private void Frames(int count) {
		for (int i = 0; i < count && !Quit; i++) {
			Engine.Frame();
		}
	}

	private void Mouse(float x, float y, bool down) {
		Input.SetMouse(x, y, down);
		Frames(1);
	}

	/// <summary>The active button of that name that takes taps: not under a canvas group that lets them through.</summary>
	private void Click(string name) {
		Button button = Engine.Objects.Where(o => o.name == name && o.activeInHierarchy && TakesTaps(o.transform))
			.Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null);
		if (button == null) {
			output.WriteLine("no button " + name);
			return;
		}
		button.onClick.Invoke();
	}

	private static bool TakesTaps(Transform t) => CanvasGroups(t).All(group => group.blocksRaycasts);

	/// <summary>Seen only while it and every canvas group above it have some alpha.</summary>
	private static bool Visible(Transform t, float alpha) => alpha >= 0.01f && CanvasGroups(t).All(group => group.alpha >= 0.01f);

	private static IEnumerable<CanvasGroup> CanvasGroups(Transform t) {
		for (; t != null; t = t.parent) {
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null) {
				yield return group;
			}
		}
	}

	public string Show() {
		StringBuilder s = new StringBuilder();
		s.AppendLine("scene " + Engine.sceneName);
		s.AppendLine("sounds " + string.Join(" ", AudioSource.played.Skip(playedShown)));
		playedShown = AudioSource.played.Count;
		GameObject[] objects = Engine.Objects.Where(o => o.activeInHierarchy).ToArray();
		foreach (Level level in objects.Select(o => o.GetComponent<Level>()).Where(l => l != null && l.blocks != null)) {
			s.AppendLine($"level {level.name} {level.state}");
			foreach (Block block in level.blocks) {
				Vector3 p = Camera.main.WorldToScreenPoint(block.transform.position);
				s.AppendLine($"  {block.GetType().Name} {block.color} {Point(block.gridPoint)} {block.state} tap {p.x:0} {p.y:0}");
			}
			foreach (Connector connector in level.connectors) {
				s.AppendLine($"  Connector {Point(connector.block1.gridPoint)} {Point(connector.block2.gridPoint)} {connector.state}");
			}
		}
		foreach (GameObject o in objects) {
			Text text = o.GetComponent<Text>();
			if (text != null && !string.IsNullOrEmpty(text.text) && Visible(o.transform, text.color.a)) {
				s.AppendLine($"text {o.name} \"{Escape(text.text)}\" alpha {text.color.a:0.##}");
			}
			TextMesh textMesh = o.GetComponent<TextMesh>();
			if (textMesh != null && !string.IsNullOrEmpty(textMesh.text) && textMesh.color.a >= 0.01f) {
				Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
				s.AppendLine($"textmesh {o.name} \"{Escape(textMesh.text)}\" alpha {textMesh.color.a:0.##} at {p.x:0} {p.y:0}");
			}
			Image image = o.GetComponent<Image>();
			if (image != null && Visible(o.transform, image.color.a)) {
				s.AppendLine($"image {o.name} {(image.sprite == null ? "-" : image.sprite.name)} alpha {image.color.a:0.##} fill {image.fillAmount:0.##}");
			}
		}
		return s.ToString();
	}

	private static string Point(Vector2 p) => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", p.x, p.y);

	private static string Escape(string text) => text.Replace("\n", "\\n");
}
