using UnityEngine;

/// <summary>
/// What the scene builders wire their scenes from: named children, widgets and prefabs.
/// </summary>
public static class SceneParts
{
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static UILabel Label(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<UILabel>();
	}

	public static UISprite Sprite(GameObject parent, string name, string sprite_name = null)
	{
		UISprite sprite = Child(parent, name).AddComponent<UISprite>();
		sprite.spriteName = sprite_name;
		return sprite;
	}

	/// <summary>
	/// The tutorial boxes "tutorial_boxes" (a click area with two box renderers) reporting to the
	/// tutorial panel, which turns them off.
	/// </summary>
	public static TutorialBoxesManager TutorialBoxes(GameObject parent, PreLevelTutorialPanelManager panel)
	{
		GameObject go = Child(parent, "tutorial_boxes");
		go.AddComponent<BoxCollider>();
		TutorialBoxesManager boxes = go.AddComponent<TutorialBoxesManager>();
		boxes.box1 = Child(go, "box_1").AddComponent<Renderer>();
		boxes.box2 = Child(go, "box_2").AddComponent<Renderer>();
		boxes.panelManager = panel;
		panel.boxesManager = boxes;
		return boxes;
	}

	/// <summary>
	/// An asset from the start, so nothing wired into it wakes up; its copies are live objects.
	/// </summary>
	public static GameObject Prefab(string name)
	{
		return Engine.MakePrefab(new GameObject(name));
	}
}
