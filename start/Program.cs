/*
 * Drives the game from the console. Main begins a fresh program on the map scene, then reads lines
 * from standard input until "quit" or end of input. Run splits each line into words and looks
 * names up as active objects through GameObject.Find. It fakes the UI kit's input by sending
 * OnPress, OnClick, OnDrag and OnDoubleClick messages, and moves engine time on with
 * Engine.RunSeconds. Touched adds the collider gate and the pending Starts that a real touch would
 * see first. State and Show only read the models and the hierarchy and return text.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The start: does the engine's and the game loader's part. It fills the models from the game
/// server stand-in's login answer, builds the map scene, then reads typed commands from standard
/// input, one a line, and prints what they do.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Begin("map", null);
		string line;
		while ((line = System.Console.ReadLine()) != null)
		{
			// Blank lines are skipped without echo.
			line = line.Trim();
			if (line.Length == 0)
			{
				continue;
			}
			// The echo comes before the quit check, so the transcript shows "> quit" too.
			System.Console.WriteLine("> " + line);
			if (line == "quit")
			{
				break;
			}
			// RemoveEmptyEntries stops runs of spaces from making empty words; the line is not
			// empty here, so words[0] always exists.
			Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
		}
	}

	/// <summary>A fresh program: the engine emptied, the login answer read, then the scene opened.</summary>
	public static void Begin(string scene, string faces)
	{
		Engine.Reset();
		GameLoader.Login();
		OpenScene(scene, faces);
	}

	/// <summary>Loads a scene as the engine does: what stands under DontDestroyOnLoad stays.</summary>
	public static void OpenScene(string scene, string faces)
	{
		Engine.LoadScene();
		if (scene == "blitz")
		{
			// faces must not be null here; Run only opens blitz when a face list follows, and
			// "3,5" gives faces "3" and "5".
			TableWithCardsBlitz table = BlitzScene.Build(faces.Split(','));
			// Each selection is printed with the card's name and face.
			table.CardSelected += card => System.Console.WriteLine("CardSelected " + card.name + " " + card.getFace());
		}
		else
		{
			MapScene.Build();
		}
	}

	private static void Run(string[] words)
	{
		string command = words[0];
		// rest joins every word after the command with single spaces, so click, press and show
		// accept names with spaces. hold, drag and send use words[1] only.
		string rest = string.Join(" ", words.Skip(1));
		// "wait" with no number falls through to the usage line.
		if (command == "wait" && words.Length > 1)
		{
			Engine.RunSeconds(Number(words[1]));
		}
		else if (command == "state")
		{
			System.Console.WriteLine(State());
		}
		else if (command == "show")
		{
			GameObject target = words.Length > 1 ? Target(rest) : null;
			// A bare `show` lists every active root; a name that is not found prints only the
			// not-found message.
			if (words.Length == 1 || target != null)
			{
				System.Console.Write(Show(target));
			}
		}
		else if (command == "scene" && words.Length > 1 && (words[1] == "map" || (words[1] == "blitz" && words.Length > 2)))
		{
			OpenScene(words[1], words.Length > 2 ? words[2] : null);
		}
		else if ((command == "click" || command == "dblclick") && words.Length > 1)
		{
			GameObject target = Touched(rest);
			if (target != null)
			{
				if (command == "dblclick")
				{
					target.SendMessage("OnDoubleClick", null, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					// A click holds for zero seconds, which Press raises to one frame.
					Press(target, 0f);
				}
			}
		}
		else if ((command == "press" || command == "release") && words.Length > 1)
		{
			GameObject target = Touched(rest);
			if (target != null)
			{
				if (command == "press")
				{
					target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					Release(target);
				}
			}
		}
		else if (command == "hold" && words.Length > 2)
		{
			// "hold NAME 1.5" presses, runs 1.5 seconds of engine time, then releases and clicks.
			GameObject target = Touched(words[1]);
			if (target != null)
			{
				Press(target, Number(words[2]));
			}
		}
		else if (command == "drag" && words.Length > 3)
		{
			GameObject target = Touched(words[1]);
			if (target != null)
			{
				// A drag is a press, one OnDrag with the given delta, and a release, with no click
				// and no time passing.
				target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnDrag", new Vector2(Number(words[2]), Number(words[3])), SendMessageOptions.DontRequireReceiver);
				target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (command == "send" && words.Length > 2)
		{
			GameObject target = Target(words[1]);
			// Two or more arguments go to Engine.Send as strings. With none or one, SendMessage
			// uses its default options, so the engine reports a missing receiver, unlike the input
			// commands.
			if (target != null && words.Length > 4)
			{
				Engine.Send(target, words[2], words.Skip(3).ToArray());
			}
			else if (target != null)
			{
				target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
			}
		}
		else
		{
			System.Console.WriteLine("commands: wait S | click NAME | hold NAME S | press NAME | release NAME | dblclick NAME | drag NAME DX DY | send NAME METHOD [ARG...] | show [NAME] | state | scene map | scene blitz FACES | quit");
		}
	}

	/// <summary>The UI kit's press, release and click; a hold keeps the press for the given seconds.</summary>
	public static void Press(GameObject target, float seconds)
	{
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		// Math.Max makes every press last at least one frame, even when seconds is 0.
		Engine.RunSeconds(Math.Max(seconds, Engine.FrameTime));
		Release(target);
	}

	/// <summary>The UI kit's release of a press, then its click.</summary>
	private static void Release(GameObject target)
	{
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		// Release always ends in a click, so press followed by release counts as a click.
		target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Like the UI camera, a touch reaches no object whose collider is off; it comes in a frame's
	/// Update, after the Start of what was shown since the last frame.
	/// </summary>
	private static GameObject Touched(string name)
	{
		// Starts still pending run first, so objects shown since the last frame are ready for the
		// touch.
		Engine.StartPending();
		GameObject target = Target(name);
		Collider collider = target == null ? null : target.GetComponent<Collider>();
		// An object with no collider still gets the touch; only a disabled collider blocks it.
		if (collider != null && !collider.enabled)
		{
			System.Console.WriteLine(name + " takes no clicks now");
			return null;
		}
		return target;
	}

	private static GameObject Target(string name)
	{
		// GameObject.Find finds active objects only.
		GameObject target = GameObject.Find(name);
		if (target == null)
		{
			System.Console.WriteLine("no active object named " + name);
		}
		return target;
	}

	private static float Number(string text)
	{
		// With InvariantCulture, "1.5" parses the same in any locale; bad text throws
		// FormatException, which nothing here catches.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	public static string State()
	{
		// This needs Login to have set the player first.
		PlayerVO player = PlayerModel.Instance.player;
		return "player " + player.username + " (" + player.user_id + ")" +
			"\nlives " + player.lives + "/" + player.life_slots +
			" next life at " + ChronoModel.Instance.life_refill_time + " unlimited " + ChronoModel.Instance.unlimited_lifes_time +
			" time " + ((int)ChronoModel.Instance.current_time) +
			"\ncash " + player.cash + " coins " + player.coins +
			"\nlevel " + player.current_level + " max " + player.max_level + " stars " + player.overall_stars +
			"\nlevel in play " + LevelModel.Instance.current_level +
			(LevelModel.Instance.level != null ? " mode " + LevelModel.Instance.level.mode : string.Empty);
	}

	/// <summary>The active hierarchy: names, label texts, sprite names, textures and tints.</summary>
	public static string Show(GameObject from)
	{
		StringBuilder text = new StringBuilder();
		if (from != null)
		{
			Show(from, 0, text);
		}
		else
		{
			foreach (GameObject root in Engine.Roots.Where(r => r.activeSelf))
			{
				Show(root, 0, text);
			}
		}
		return text.ToString();
	}

	private static void Show(GameObject go, int indent, StringBuilder text)
	{
		// Each level of depth adds two spaces of indent.
		text.Append(new string(' ', indent * 2)).Append(go.name);
		foreach (UIWidget w in go.GetComponents<UIWidget>())
		{
			if (w is UILabel)
			{
				text.Append(" label=\"").Append(((UILabel)w).text).Append('"');
			}
			if (w is UISprite)
			{
				text.Append(" sprite=").Append(((UISprite)w).spriteName);
			}
			if (w is UITexture && ((UITexture)w).mainTexture != null)
			{
				text.Append(" texture=").Append(((UITexture)w).mainTexture.name);
			}
			if (!w.enabled)
			{
				text.Append(" (off)");
			}
			// A tint is printed only when it is not white.
			if (w.color != Color.white)
			{
				text.Append(" color=").Append(w.color);
			}
		}
		foreach (Console console in go.GetComponents<Console>())
		{
			text.Append(console.enabled ? " console=on" : " console=off");
		}
		foreach (Renderer renderer in go.GetComponents<Renderer>())
		{
			text.Append(renderer.enabled ? " renderer=on" : " renderer=off");
		}
		text.Append('\n');
		for (int i = 0; i < go.transform.childCount; i++)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			// Inactive children and everything below them are left out; disabled widgets are still
			// listed, marked (off).
			if (child.activeSelf)
			{
				Show(child, indent + 1, text);
			}
		}
	}
}
