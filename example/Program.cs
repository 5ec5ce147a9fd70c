// Plays the host's part: builds the ship scene, then reads one command a line from standard input,
// runs its frames and prints one status line. A command is `[FRAMES] [TOKEN ...]` (FRAMES 1 if left
// out), where a token is a KeyCode name (down on the first frame, up on the last) or AXIS=VALUE for
// Horizontal, Vertical, MouseX, MouseY (held for those frames); or `click NAME` clicks a UI button.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        ShipScene.Load();
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null)
        {
            Execute(line);
            Console.WriteLine(Status());
        }
    }

    public static void Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 2 && words[0] == "click")
        {
            var button = GameObject.Find(words[1])?.GetComponent<Button>();
            if (button == null) Console.WriteLine($"No button named {words[1]}");
            button?.Click();
            Engine.Frame();
            return;
        }
        int frames = 1;
        if (words.Length > 0 && int.TryParse(words[0], out frames)) words = words.Skip(1).ToArray();
        else frames = 1;
        var keys = new List<KeyCode>();
        var axes = new Dictionary<string, float>();
        foreach (var word in words)
        {
            var parts = word.Split('=');
            if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                axes[parts[0].Replace("Mouse", "Mouse ")] = value;
            else if (Enum.TryParse<KeyCode>(word, out var key))
                keys.Add(key);
            else
                Console.WriteLine($"Unknown token {word}");
        }
        for (int frame = 0; frame < frames && !Application.quitting; frame++)
        {
            Input.Clear();
            if (frame == 0) Input.down.UnionWith(keys);
            if (frame == frames - 1) Input.up.UnionWith(keys);
            foreach (var axis in axes) Input.axes[axis.Key] = axis.Value;
            Engine.Frame();
        }
        Input.Clear();
    }

    public static string Status()
    {
        if (Player.Instance == null) return "loading the scene";
        var move = PlayerMovement.Instance;
        var actions = Actions.Instance;
        var ship = ShipController.Instance;
        var ui = UIManager.Instance;
        var map = UnityEngine.Object.FindObjectsOfType<MapControl>().FirstOrDefault();
        var toilet = UnityEngine.Object.FindObjectsOfType<Toilet>().FirstOrDefault();
        var engine = ship.MovementParticles[0];
        string Flag(bool on, string name) => on ? name : "-";
        return string.Format(CultureInfo.InvariantCulture,
            "t={0:F2} {1} pos={2} look=({3:F0}, {4:F0}) crouch={5} grounded={6} held={7} power={8:F2} ship=[{9}] " +
            "world={10} earth={11} dist={12:F0} title={13:F2} wakeup={14:F2} game={15:F2} pause={16:F2} win={17:F2} text=\"{18}\" " +
            "cursor={19} vsync={20} foods={21} toilet={22:F0} exhaust={23} speed={24:F1}",
            Time.time, Player.Instance.playerState, move.transform.position, move.newLook.x, move.newLook.y, move.crouching,
            move.grounded, actions.currentMove == null ? "-" : actions.currentMove.name, actions.currentThrowPower,
            string.Join(" ", Flag(ship.MoveForward, "forward"), Flag(ship.MoveBackward, "backward"), Flag(ship.TurnLeft, "left"),
                Flag(ship.TurnRight, "right"), Flag(ship.RollLeft, "rollleft"), Flag(ship.RollRight, "rollright")),
            ship.WorldBody.rotation.eulerAngles, map.Earth.position, map.DistanceToGoal,
            ui.TitleUIGroup.alpha, ui.WakeupUIGroup.alpha, ui.GameUIGroup.alpha, ui.PauseUIGroup.alpha, ui.WinUIGroup.alpha,
            ui.WinText.text.Replace("\n", " "), Cursor.lockState, QualitySettings.vSyncCount,
            UnityEngine.Object.FindObjectsOfType<Food>().Length, toilet.Skin.GetBlendShapeWeight(0),
            engine.emission.enabled ? "on" : "off", engine.main.startSpeed.constantMax);
    }
}
