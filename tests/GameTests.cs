/*
 * Launches the built example as a child process for each test and checks that the expected lines
 * appear somewhere in its console; one test instead builds an inventory in-process. Closing
 * standard input makes the example queue quit, so ReadToEnd returns after the whole script.
 */
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Runs the example with seed 1 and a command script (';' between commands) and reads its console.
public class GameTests
{
    static Process Start(string script)
    {
        var example = Process.Start(new ProcessStartInfo("dotnet", "Example.dll 1") { RedirectStandardInput = true, RedirectStandardOutput = true });
        example.StandardInput.Write(script.Replace(';', '\n'));
        example.StandardInput.Close();
        return example;
    }

    static string Run(string script, params string[] expected)
    {
        string output = Start(script).StandardOutput.ReadToEnd();
        // Each expected line must occur somewhere in the output; their order is not checked.
        foreach (string line in expected) Assert.Contains(line, output);
        return output;
    }

    [Fact]
    public void HostStartsAndSpawnsItsPlayer()
    {
        Run("click Host;show", "Status: Started as Host on port 7777", "Player: (0.00, 0.00)", "Wood: woodWorld", "Stone: stoneWorld");
        // Holding port 7777 with a UdpClient makes the host's socket fail to bind.
        using (new UdpClient(7777)) Run("click Host;show", "Status: Failed to start host: ");
    }

    [Fact]
    public void JoinConnectsToHostOrFails()
    {
        Run("click Join;type IP 127.0.0.1;click Join;wait 200", "Please enter host IP!", "Cannot connect or disconnected.", "Failed to connect to host.");
        // The joined player does not walk with the host's keys, and its pick-up request, which the host cannot add, leaves the item
        var host = Start("click Host;wait 300;axis Horizontal 1;pickup Wood 1;show");
        // Waits until the host is listening before the client is launched; the host's wait 300
        // keeps it running while the client joins.
        while (!host.StandardOutput.ReadLine().StartsWith("Started as Host")) { }
        Run("type IP 127.0.0.1;click Join;wait 10", "Connected! ClientID: 1");
        string output = host.StandardOutput.ReadToEnd();
        Assert.Equal(2, Regex.Matches(output, "Player: ").Count);
        Assert.Contains("Player: (0.00, 0.00)", output);
        Assert.Contains("Wood: woodWorld", output);
    }

    [Fact]
    public void PlayerWalksAndStops()
    {
        // A command applies after each frame, so the player walks during two frames, one before
        // the first show and one before axis 0, giving 0.12 and then 0.24.
        Run("click Host;axis Horizontal 1;show;axis Horizontal 0;show", "Player: (0.12, 0.00)", "Top: Vertical=0 Horizontal=1 Magnitude=1 LastVertical=0 LastHorizontal=1",
            "Player: (0.24, 0.00)", "Bottom: Vertical=0 Horizontal=0 Magnitude=0 LastVertical=0 LastHorizontal=1");
    }

    [Fact]
    public void InventoryWindowStopsWalking()
    {
        // While the window is open the player stays at the origin; after it closes, four frames of
        // walking at 0.12 each give 0.48.
        string output = Run("click Host;pickup Wood;key E;axis Horizontal 1;wait 3;show;key E;wait 3;show", "Player: (0.00, 0.00)", "Player: (0.48, 0.00)");
        Assert.Single(Regex.Matches(output, "Slot0: woodIcon"));
    }

    [Fact]
    public void TouchPicksUpItem()
    {
        Assert.DoesNotContain("Wood:", Run("click Host;axis Horizontal 1;wait 12;key E;show", "Slot0: woodIcon", "Quantity0: 3"));
    }

    [Fact]
    public void PickupRequestStacksItems()
    {
        // Stone's 5 exceed its stack of 4, so 4 land in Slot0 and 1 in Slot1; a pick-up aimed at
        // the player must leave the player in the scene.
        Assert.DoesNotContain("Stone:", Run("click Host;pickup Stone;pickup Player;key E;show", "Slot0: stoneIcon", "Quantity0: 4", "Quantity1: 1", "Player: "));
    }

    [Fact]
    public void AddLeavesWhatFindsNoRoom()
    {
        var slot = new GameObject("Slot0").AddComponent<InventorySlot>();
        slot.icon = slot.gameObject.AddComponent<Image>();
        slot.quantityText = slot.gameObject.AddComponent<TMP_Text>();
        var manager = slot.gameObject.AddComponent<InventoryManager>();
        manager.slots = new[] { slot };
        manager.Add(null, 1);
        Assert.Equal(1, manager.Add(new Item { maxStack = 4 }, 5));
        Assert.Equal("4", slot.quantityText.text);
    }

    [Fact]
    public void DropFromInventory()
    {
        // Through the cursor, Slot0's wood moves to Slot1 and Slot1's stone to Slot3; the wood is
        // then picked up again, and two Storage clicks must drop only one item.
        string output = Run("click Host;pickup Wood;pickup Stone;key E;click Slot0;click Slot1;click Slot3;show;click Slot1;click Storage;click Storage;show",
            "Quantity1: 3", "Quantity3: 4", "WorldDroppedItem: woodWorld at (1.00, 0.83)");
        Assert.DoesNotContain("Slot0:", output);
        Assert.Single(Regex.Matches(output, "WorldDroppedItem"));
    }

    [Fact]
    public void LogKeepsLastFiftyLines()
    {
        // 51 Joins with no IP and one with an invalid IP log more than 50 lines, so only the last
        // 50 may remain, ending with the red endpoint error.
        string output = Run(string.Concat(Enumerable.Repeat("click Join;", 51)) + "type IP x;click Join;show;click Clear;show");
        string[] lines = Regex.Match(output, "LogText: (.*)").Groups[1].Value.Split(" | ");
        Assert.Equal(50, lines.Length);
        Assert.All(lines, line => Assert.Matches(@"^(<color=red>)?\[\d\d:\d\d:\d\d\] \S", line));
        Assert.Matches(@"^<color=red>.* Invalid network endpoint: x:7777\.</color>$", lines[49]);
        Assert.Single(Regex.Matches(output, "LogText"));
    }
}
