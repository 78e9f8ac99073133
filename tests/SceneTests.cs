/*
 * Drives a Demo scene through text commands and reads back what it logs to a shared StringWriter.
 * The constructor builds a fresh Demo for each test. Run sends commands and returns only the log
 * text they added, and the helpers map hero numbers and slot letters to scene objects. Tests then
 * check slot links, positions, selection state, markers and logged events. Parallel runs are
 * turned off for the assembly because HeroSlotUtility.GetFreeSlots is called statically, without
 * naming a scene.
 */
using System.IO;
using System.Text.RegularExpressions;
using LegacyOfSinRefactor;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test runs the scene the start builds, through the commands it takes.</summary>
public class SceneTests {
    /// <summary>
    /// Pointer coordinates, as "x y", over slots A, B and C; the tests show heroes settling at
    /// world x -3, 0 and 3 there.
    /// </summary>
    const string AtA = "220 300", AtB = "400 300", AtC = "580 300";
    readonly StringWriter _log = new();
    readonly Demo _demo;

    public SceneTests() => _demo = new Demo(_log);

    string Run(params string[] commands) {
        // Marks the log length first, so a log already 40 characters long yields only the text
        // from index 40 on.
        var start = _log.GetStringBuilder().Length;
        foreach (var command in commands) _demo.Command(command);
        return _log.ToString()[start..];
    }

    /// <summary>
    /// Heroes are numbered from 1 in commands and messages, but the list is zero-based.
    /// </summary>
    HeroMB Hero(int number) => _demo.Heroes[number - 1];
    HeroUnitMB Unit(int number) => Hero(number).GetComponent<HeroUnitMB>();
    /// <summary>
    /// 'A' maps to index 0 and 'C' to index 2.
    /// </summary>
    HeroSlotMB Slot(char name) => _demo.Slots[name - 'A'];
    /// <summary>
    /// Escapes the line so it matches literally, and counts non-overlapping occurrences.
    /// </summary>
    static int Count(string text, string line) => Regex.Matches(text, Regex.Escape(line)).Count;

    [Fact]
    public void SpawnsAHeroIntoEachFilledSlot() {
        // After 0.5 s the heroes are already linked to their slots but have not arrived, so
        // CurrentSlot is still null.
        Run("wait 0.5");
        Assert.Same(Hero(1), Slot('A').Hero);
        Assert.Same(Hero(2), Slot('B').Hero);
        Assert.Null(Unit(1).CurrentSlot);
        Run("wait 3");
        Assert.Equal(-3, Hero(1).transform.position.x, 3);
        Assert.Same(Slot('A'), Unit(1).CurrentSlot);
        Assert.Equal(new[] { Slot('C') }, HeroSlotUtility.GetFreeSlots());
    }

    [Fact]
    public void AnnouncesHeroesAndAnyArrival() {
        // Creation lines are logged while the constructor runs, before Run's mark, so the earlier
        // log is read first and prepended; both heroes log one arrival each.
        var output = _log + Run("wait 3");
        Assert.Contains("hero 1 created", output);
        Assert.Contains("hero 2 created", output);
        Assert.Equal(2, Count(output, "any hero reached a slot"));
    }

    [Fact]
    public void PicksHeroesWithThePointer() {
        Run("wait 3");
        // Picking the same hero twice reports a reselection, and picking another hero deselects
        // the first and keeps it as the previous one.
        Assert.Contains("hero picked: True", Run($"select {AtA}"));
        Assert.Contains("hero 1 selected again", Run($"select {AtA}"));
        Assert.Contains("hero 1 deselected", Run($"select {AtB}"));
        Assert.Same(Hero(2).GetComponent<SelectableHeroMB>(), _demo.HeroSelector.SelectedHero);
        Assert.Same(Hero(1).GetComponent<SelectableHeroMB>(), _demo.HeroSelector.PreviousSelectedHero);
        // A miss on empty ground reports false but leaves the current selection in place.
        Assert.Contains("hero picked: False", Run("select 5 5"));
        Assert.True(_demo.HeroSelector.HasHeroSelected);
        Run("deselect");
        Assert.False(_demo.HeroSelector.HasHeroSelected);

        // The nearest hit wins, even when a farther hero's collider comes first.
        Hero(1).transform.position = new Vector3(0, 0, 1);
        Run($"select {AtB}");
        Assert.Same(Hero(2).GetComponent<SelectableHeroMB>(), _demo.HeroSelector.SelectedHero);
    }

    [Fact]
    public void SelectionIsRefusedByABlockOrAFalseRequirement() {
        // Setting the fighting parameter and waiting 0.1 s lets the animator update before hero 1
        // refuses selection.
        Run("wait 3", $"anim 1 {Demo.FightingParam} on", "wait 0.1");
        Assert.Contains("hero picked: False", Run($"select {AtA}"));
        var requirement = new BoolReference();
        // Reflection puts a single BoolReference into the private requirement list; its default
        // false refuses the pick, and true allows it.
        typeof(SelectableHeroMB).GetField("_selectionRequirements", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(Hero(2).GetComponent<SelectableHeroMB>(), new[] { requirement });
        Assert.Contains("hero picked: False", Run($"select {AtB}"));
        requirement.Value = true;
        Assert.Contains("hero picked: True", Run($"select {AtB}"));
    }

    [Fact]
    public void PicksASlotWithThePointer() {
        // One pick is announced three ways: a plain line, a UnityEvent and a GameObject event.
        var output = Run($"send {AtC}");
        Assert.Contains("slot C picked\n", output);
        Assert.Contains("slot C picked (UnityEvent)", output);
        Assert.Contains("slot C picked (GameObject event)", output);
        // A miss reports false but keeps C as the selected slot.
        Assert.Contains("slot picked: False", Run("send 5 5"));
        Assert.Same(Slot('C'), _demo.SlotSelector.SelectedHeroSlot);
    }

    [Fact]
    public void SendsTheSelectedHeroToAFreeSlot() {
        // The links change as soon as the hero is sent, so A is free before hero 1 has moved.
        Run("wait 3", $"select {AtA}", $"send {AtC}");
        Assert.Same(Hero(1), Slot('C').Hero);
        Assert.True(Slot('A').IsAvailable());
        Run("wait 3");
        Assert.Equal(3, Hero(1).transform.position.x, 3);
        Assert.Same(Slot('C'), Unit(1).CurrentSlot);
    }

    [Fact]
    public void SwapsTwoHeroes() {
        // Sending to an occupied slot swaps both links at once, and each hero walks to the other's
        // place.
        Run("wait 3", $"select {AtA}", $"send {AtB}");
        Assert.Same(Hero(1), Slot('B').Hero);
        Assert.Same(Hero(2), Slot('A').Hero);
        Run("wait 3");
        Assert.Equal(0, Hero(1).transform.position.x, 3);
        Assert.Equal(-3, Hero(2).transform.position.x, 3);
        Assert.Same(Slot('A'), Unit(2).CurrentSlot);
    }

    [Fact]
    public void MovementRules() {
        Run("wait 3", $"select {AtA}");
        Assert.Contains("hero 1 started moving to slot C", Run($"send {AtC}"));
        // Half a second in, hero 1 has covered 2 of the 6 units from -3 to 3.
        Run("wait 0.5");
        Assert.Equal(-1, Hero(1).transform.position.x, 1);
        // A hero that is already moving cannot be sent elsewhere, so its target stays C.
        Assert.Contains("or swapped: False", Run($"send {AtA}"));
        Assert.Same(Slot('C'), Unit(1).TargetSlot);
        // Stopping leaves the hero mid-way with no arrival, and a second stop fails because it is
        // no longer moving.
        Assert.Contains("hero 1 stopped moving to slot C", Run("stop 1"));
        Assert.DoesNotContain("reached", Run("wait 3"));
        Assert.Equal(-1, Hero(1).transform.position.x, 1);
        Assert.Contains("stopped: False", Run("stop 1"));
    }

    [Fact]
    public void AFightingHeroCannotMove() {
        Run("wait 3", $"select {AtA}", $"anim 1 {Demo.FightingParam} on", "wait 0.1");
        Assert.Contains("or swapped: False", Run($"send {AtC}"));
        Assert.True(Slot('C').IsAvailable());
    }

    [Fact]
    public void SlotRules() {
        // With A and B occupied, locking C leaves no free slot; Link then refuses the occupied B
        // and the locked C.
        Assert.Contains("free slots: \n", Run("wait 3", "lock C"));
        Assert.False(Slot('B').Link(Hero(1)));
        Assert.False(Slot('C').Link(Hero(1)));
        Assert.Contains("or swapped: False", Run($"select {AtA}", $"send {AtC}"));
        // Locking the occupied A does not list it as free; once hero 1 has left, A reads as
        // unlocked and free.
        Assert.Contains("free slots: C\n", Run("unlock C", "lock A"));
        Run($"send {AtC}");
        Assert.Same(Hero(1), Slot('C').Hero);
        Assert.False(Slot('A').IsLocked);
        Assert.Contains("free slots: A\n", Run("wait 3"));
    }

    [Fact]
    public void FightingStateFromTheAnimator() {
        // Half a second in the fighting state logs the fight start only once.
        var output = Run("wait 3", $"anim 2 {Demo.FightingParam} on", "wait 0.5");
        Assert.Equal(1, Count(output, "hero 2 fight started"));
        Run($"anim 2 {Demo.FightingParam} off", "wait 0.1");
        Assert.False(Hero(2).GetComponent<FighterHeroMB>().IsFighting);
        // Playing the fighting state directly counts as fighting, and StartFight logs at once
        // without a wait.
        Hero(2).GetComponent<Animator>().Play(Demo.FightingState);
        Assert.Contains("hero 2 fight started", Run("wait 0.1"));
        Hero(1).GetComponent<FighterHeroMB>().StartFight();
        Assert.Contains("hero 1 fight started", _log.ToString());
        Assert.Contains("hero 1 took a shot", Run("shot 1"));
    }

    [Fact]
    public void RelaysOutOfBounds() {
        Assert.Contains("hero 2 out of bounds", Run("wait 0.1", "out 2"));
    }

    [Fact]
    public void SlotMarkerShowsOnlyOnAFreeSlot() {
        // With a hero selected, the marker over the occupied A stays hidden, while the one over
        // the free C is opaque and pulsing in scale.
        Run("wait 3", $"select {AtA}", "wait 0.3");
        Assert.False(_demo.Markers[0].IsVisible);
        var sprite = _demo.Markers[2].transform.GetComponentInChildren<SpriteRenderer>(true);
        Assert.True(sprite.gameObject.activeSelf);
        Assert.Equal(1, sprite.material.color.a, 3);
        Assert.NotEqual(1, _demo.Markers[2].transform.localScale.x);
        Run("deselect");
        // It stays visible while fading out and is hidden 0.3 s later.
        Assert.True(_demo.Markers[2].IsVisible);
        Run("wait 0.3");
        Assert.False(_demo.Markers[2].IsVisible);
        Assert.False(sprite.gameObject.activeSelf);
        // Hidden mid-pulse, then shown: a full pulse later the scale is back at its base.
        Run($"select {AtA}", "wait 1");
        Assert.Equal(1, _demo.Markers[2].transform.localScale.x, 2);
        // Shown again while fading out: the stale fade-out must not hide it.
        Run("deselect", "wait 0.1", $"select {AtA}", "wait 0.3");
        Assert.True(_demo.Markers[2].IsVisible);
    }

    [Fact]
    public void PickedSlotSelectionView() {
        // One second after the pick, slot C has its full tint and is opaque.
        Run($"send {AtC}", "wait 1");
        var sprite = Slot('C').GetComponent<SpriteRenderer>();
        Assert.Equal(new Color(1, 0.8f, 0.2f), sprite.color);
        Assert.Equal(1, sprite.material.color.a, 3);
    }

    [Fact]
    public void UnparentsAnObjectInPlace() {
        // The object loses its parent but keeps its world x of 6.
        Assert.Contains("unparented object's parent: none", Run("wait 0.1"));
        Assert.Equal(6, _demo.Unparented.position.x, 3);
    }
}
