// The scenes and prefabs of the game, built in code as Unity would load them from the project:
// each object with the components, children and inspector values that its scripts read. Art is a
// blank placeholder.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Registers every scene with the engine.</summary>
    public static void Register()
    {
        Engine.RegisterScene("MainMenu", MainMenuScene);
        Engine.RegisterScene("Level0_Lobby", LobbyScene);
        Engine.RegisterScene("Level1_Town_CTF", TownCtfScene);
        RegisterTestScenes();
    }

    // ---- building helpers ----
    public static GameObject Obj(string name, Transform parent = null, Vector3? position = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (position.HasValue) go.transform.localPosition = position.Value;
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, Vector3? position = null) where T : Component
    {
        return Obj(name, parent, position).AddComponent<T>();
    }

    public static GameObject UI(string name, Transform parent)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static Text MakeText(string name, Transform parent, string content = "")
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = content;
        return t;
    }

    public static Button MakeButton(string name, Transform parent, string label)
    {
        Button b = UI(name, parent).AddComponent<Button>();
        MakeText(name + " Label", b.transform, label);
        return b;
    }

    /// <summary>An InputField with its two children, as Unity makes it: the placeholder first, then the text.</summary>
    public static InputField MakeInputField(string name, Transform parent, string placeholder)
    {
        InputField f = UI(name, parent).AddComponent<InputField>();
        MakeText(name + " Placeholder", f.transform, placeholder);
        f.textComponent = MakeText(name + " Text", f.transform);
        return f;
    }

    public static Slider MakeSlider(string name, Transform parent, float min, float max, float value, bool wholeNumbers)
    {
        Slider s = UI(name, parent).AddComponent<Slider>();
        s.minValue = min; s.maxValue = max; s.wholeNumbers = wholeNumbers; s.value = value;
        return s;
    }

    public static Toggle MakeToggle(string name, Transform parent, bool on)
    {
        Toggle t = UI(name, parent).AddComponent<Toggle>();
        t.isOn = on;
        return t;
    }

    public static Dropdown MakeDropdown(string name, Transform parent, params string[] options)
    {
        Dropdown d = UI(name, parent).AddComponent<Dropdown>();
        foreach (string o in options) d.options.Add(new Dropdown.OptionData(o));
        return d;
    }

    public static Light MakeLight(string name, Transform parent, LightType type, float intensity, Vector3 position)
    {
        Light l = Add<Light>(name, parent, position);
        l.type = type;
        l.intensity = intensity;
        return l;
    }

    /// <summary>A blank placeholder for a piece of art: a mesh renderer and a box of the given size.</summary>
    public static GameObject Blank(string name, Transform parent, Vector3 position, Vector3 size)
    {
        GameObject go = Obj(name, parent, position);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }
}
