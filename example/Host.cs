// The example host: does the engine's part for the game's scripts. It builds the scene, runs frames, and carries
// out typed commands (click, type, key, wait, call, show), answering each with what the game printed or shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
    public const string Help = "click PATH | type PATH TEXT | key escape | wait SECONDS | call PATH|- COMPONENT METHOD [ARGS] | show [PATH] | quit";
    private const float frameTime = 1f / 30f;
    public readonly GameScene Scene;

    /// <summary>A new start of the game: nothing kept from an earlier scene, its singletons or its saves.</summary>
    public Host(Action<GameScene> setUp = null)
    {
        Engine.Reset();
        foreach (var field in typeof(UI_Store).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            if (typeof(Object).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral) field.SetValue(null, null);
        Scene = new GameScene();
        setUp?.Invoke(Scene);
        Scene.Root.SetActive(true);
        Engine.RunFrame(frameTime);
    }

    /// <summary>Carries out one command line and returns what it printed.</summary>
    public string Do(string line)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Execute(line.Trim());
        }
        catch (Exception e)
        {
            Console.WriteLine("? " + (e.InnerException ?? e).Message);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>Runs frames of about a thirtieth of a second of real time each.</summary>
    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Max(1, (int)(seconds * 30)); i++)
        {
            Thread.Sleep(33);
            Engine.RunFrame(frameTime);
        }
    }

    public GameObject Find(string path)
    {
        Transform current = Scene.Root.transform;
        foreach (string name in path.Split('/', StringSplitOptions.RemoveEmptyEntries).SkipWhile(n => n == "Scene"))
        {
            // NAME#N is the Nth child of that name.
            string[] parts = name.Split('#');
            int skip = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
            Transform next = null;
            for (int i = 0; i < current.childCount && next == null; i++)
                if (current.GetChild(i).name == parts[0] && skip-- == 0) next = current.GetChild(i);
            current = next ?? throw new ArgumentException("no object " + path);
        }
        return current.gameObject;
    }

    private void Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "click":
                var button = Find(words[1]).GetComponent<Button>();
                if (button == null || !button.gameObject.activeInHierarchy || !button.interactable) Console.WriteLine("? " + words[1] + " can't be clicked");
                else button.onClick.Invoke();
                break;
            case "type":
                Find(words[1]).GetComponent<InputField>().text = line.Substring(line.IndexOf(words[1]) + words[1].Length).Trim();
                break;
            case "key":
                Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "call":
                Call(words[1], words[2], words[3], words.Skip(4).ToArray());
                break;
            case "show":
                Show(Find(words.Length > 1 ? words[1] : ""), 0);
                return;
            default:
                Console.WriteLine("? " + Help);
                return;
        }
        Engine.RunFrame(frameTime);
    }

    /// <summary>
    /// Calls a public method of a component at PATH (or a static one, with PATH "-"): what the engine or game code
    /// that is not here would call. Arguments: text, numbers, true/false, enum names, r,g,b[,a] colours, data asset
    /// names, and @PATH for an object or component.
    /// </summary>
    private void Call(string path, string typeName, string methodName, string[] args)
    {
        Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t => t.Name == typeName)).First(t => t != null);
        object target = path == "-" ? null : Component(Find(path), type);
        foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == methodName))
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (args.Length > parameters.Length || args.Length < parameters.Count(p => !p.IsOptional)) continue;
            object[] values;
            try
            {
                values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            }
            catch (Exception)
            {
                continue;
            }
            object result = method.Invoke(target, values);
            if (method.ReturnType != typeof(void)) Console.WriteLine("=> " + result);
            return;
        }
        Console.WriteLine("? no " + typeName + "." + methodName + " takes " + string.Join(" ", args));
    }

    private object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Color))
        {
            float[] c = text.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
        }
        if (type.IsPrimitive) return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        if (text.StartsWith("@")) return Component(Find(text.Substring(1)), type);
        if (Scene.Assets.TryGetValue(text, out Object asset) && type.IsInstanceOfType(asset)) return asset;
        return Activator.CreateInstance(type, text);
    }

    private static object Component(GameObject gameObject, Type type)
    {
        if (type == typeof(GameObject)) return gameObject;
        object component = typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(gameObject, null);
        return component ?? throw new ArgumentException("no " + type.Name + " on " + gameObject.name);
    }

    /// <summary>Prints the active objects under one, with what a player would see of each.</summary>
    private static void Show(GameObject gameObject, int depth)
    {
        if (!gameObject.activeInHierarchy) return;
        var line = new StringBuilder(new string(' ', depth * 2) + gameObject.name);
        if (gameObject.layer != 0) line.Append(" layer=" + gameObject.layer);
        Quaternion rotation = gameObject.transform.rotation;
        if (Math.Abs(rotation.w) < 0.9999f) line.Append(" rotation=" + rotation);
        if (gameObject.transform.localScale.x != 1f) line.Append(" scale=" + gameObject.transform.localScale.x.ToString(CultureInfo.InvariantCulture));
        foreach (var component in gameObject.GetComponents<Component>())
        {
            switch (component)
            {
                case Text text:
                    line.Append(" \"" + text.text + "\"");
                    break;
                case InputField input:
                    line.Append(" input=\"" + input.text + "\"");
                    break;
                case Button button:
                    line.Append(button.interactable ? " [button]" : " [button off]");
                    break;
                case RawImage image:
                    line.Append(" image=" + (image.texture != null ? image.texture.name : "none"));
                    break;
                case Image image:
                    line.Append(" color=" + image.color);
                    break;
                case Animator animator when animator.ToString() != "":
                    line.Append(" anim(" + animator + ")");
                    break;
                case SpriteRenderer sprite:
                    line.Append(" sprite color=" + sprite.color + " material=" + string.Join(",", sprite.sharedMaterials.Select(m => m?.ToString())));
                    break;
                case MeshRenderer mesh:
                    var block = new MaterialPropertyBlock();
                    mesh.GetPropertyBlock(block);
                    line.Append(" materials=[" + string.Join("; ", mesh.sharedMaterials.Select(m => m?.ToString())) + "]");
                    if (block.GetColor("_Color").a > 0) line.Append(" _Color=" + block.GetColor("_Color"));
                    break;
                case ParticleSystem particles:
                    line.Append(" particles(" + particles.main.startColor.color + (particles.isPlaying ? " playing)" : ")"));
                    break;
            }
        }
        Console.WriteLine(line);
        for (int i = 0; i < gameObject.transform.childCount; i++) Show(gameObject.transform.GetChild(i).gameObject, depth + 1);
    }
}
