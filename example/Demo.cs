// The start: plays the engine's part for the game's scripts. It builds the scene from the real classes,
// setting their serialized fields as a scene file would, wires what a scene holds, runs frames of
// 1/60 s and reads the player's commands from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using LegacyOfSinRefactor;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

/// <summary>
/// One Demo owns the scene at a time: its constructor clears the engine and builds everything. Each
/// Command call then runs one input line and prints the full state.
/// </summary>
public class Demo {
    /// <summary>
    /// These are layer numbers used as bit positions. Hero raycasts use the mask 1 &lt;&lt; 8 = 256
    /// and slot raycasts 1 &lt;&lt; 9 = 512, so a send never hits a hero collider and a select
    /// never hits a slot.
    /// </summary>
    public const int HeroLayer = 8, SlotLayer = 9;
    /// <summary>
    /// These names go into every hero's FighterHeroMB fields. The anim command can set the same
    /// parameter on a hero's Animator by name.
    /// </summary>
    public const string FightingParam = "Fighting", FightingState = "Fight";
    const string Usage = "commands: select X Y | send X Y | deselect | wait SECONDS | anim H PARAM on|off | shot H | out H | lock S | unlock S | stop H";

    static Demo _current;
    /// <summary>
    /// The static constructor subscribes once per process and forwards each new hero to whichever
    /// Demo was built last. If no Demo exists yet, the null-conditional drops the event.
    /// </summary>
    static Demo() => HeroMB.Created += hero => _current?.OnHeroCreated(hero);

    readonly TextWriter _out;
    /// <summary>
    /// This holds the slot object last picked through the GameObject event, so its view component
    /// can be looked up from it.
    /// </summary>
    readonly GameObjectReference _pickedSlotView = new();
    /// <summary>
    /// Heroes is filled by Number, never by spawning code; a hero's index plus one is the number
    /// that commands use.
    /// </summary>
    public readonly List<HeroMB> Heroes = new();
    /// <summary>
    /// Slots[i] and Markers[i] belong to the same slot, with i from 0 to 2 for A to C.
    /// </summary>
    public readonly HeroSlotMB[] Slots = new HeroSlotMB[3];
    public readonly SimpleDOTweenHeroSlotViewMB[] Markers = new SimpleDOTweenHeroSlotViewMB[3];
    public readonly HeroSelectorMB HeroSelector;
    public readonly HeroSlotSelectorMB SlotSelector;
    public readonly Transform Unparented;
    readonly PointerHeroSelectorMB _pointerHeroSelector;
    readonly PointerHeroSlotSelectorMB _pointerSlotSelector;

    public static void Main() {
        var demo = new Demo(Console.Out);
        // The loop ends when ReadLine returns null at end of input; blank lines still print usage
        // and state.
        for (string line; (line = Console.ReadLine()) != null;) demo.Command(line);
    }

    public Demo(TextWriter output) {
        // The invariant culture makes float.Parse accept "0.5" and makes printed numbers use a dot
        // on any machine locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Clearing first disables and destroys any earlier scene and drops its tweens, so a second
        // Demo in one process starts empty.
        Engine.Clear();
        // This must be set before any hero can be created, or OnHeroCreated would reach the old
        // instance or none.
        _current = this;
        _out = output;
        // The camera sits at z = -10. With the host's size 5 and a 600 pixel height, one world
        // unit is 60 pixels and the world origin falls on pixel (400, 300).
        var camera = New("Main Camera", new Vector3(0, 0, -10)).AddComponent<Camera>();
        // The one spawn point at (0, -4) is shared by both FilledHeroSlotMB components.
        var spawnPoints = new GameObjectValueList();
        spawnPoints.Add(New("Spawn Point", new Vector3(0, -4)));
        var heroPrefab = BuildHeroPrefab();

        var managers = New("Managers", default);
        var heroManager = managers.AddComponent<HeroManagerMB>();
        managers.AddComponent<HeroUnitManagerMB>().AnyHeroUnitReachedSlot += x => Print($"any hero reached a slot: hero {Number(x)}");
        HeroSelector = managers.AddComponent<HeroSelectorMB>();
        _pointerHeroSelector = managers.AddComponent<PointerHeroSelectorMB>();
        // The selector takes up to 8 hits per ray and only hits heroes. The camera ray starts 10
        // units before z = 0, well inside the maximum distance of 100.
        Set(_pointerHeroSelector, ("_heroSelector", HeroSelector), ("_maxRaycastHitResults", new IntReference { Value = 8 }),
            ("_layerMask", (LayerMask)(1 << HeroLayer)), ("_maxDistance", new FloatReference(100)));
        SlotSelector = managers.AddComponent<HeroSlotSelectorMB>();
        _pointerSlotSelector = managers.AddComponent<PointerHeroSlotSelectorMB>();
        Set(_pointerSlotSelector, ("_selfHeroSlotSelector", SlotSelector), ("_maxRaycastHitResults", new IntReference { Value = 8 }),
            ("_layerMask", (LayerMask)(1 << SlotLayer)), ("_maxDistance", new FloatReference(100)));

        SlotSelector.HeroSlotSelected += slot => {
            Print($"slot {Name(slot)} picked");
            // A slot pick only moves a hero when one is selected; the printed bool is whatever the
            // manager's send-or-swap returns.
            if (HeroSelector.HasHeroSelected && HeroSelector.SelectedHero.gameObject.TryGetComponentInHierarchy(out HeroUnitMB unit))
                Print($"hero {Number(unit)} sent to slot {Name(slot)} or swapped: {heroManager.SendHeroToSlotOrSwapHeroes(unit, slot)}");
        };
        // The private UnityEvent fields are fetched by reflection and given listeners, as a scene
        // would wire them in the inspector.
        Get<UnityEvent<HeroSlotMB>>(SlotSelector, "_onHeroSlotSelected").AddListener(slot => Print($"slot {Name(slot)} picked (UnityEvent)"));
        Get<UnityEvent<GameObject>>(SlotSelector, "_onHeroSlotSelected_GameObject").AddListener(go => {
            Print($"slot {go.name} picked (GameObject event)");
            // The picked object is stored before the lookup, because the view is found through
            // that reference.
            _pickedSlotView.Value = go;
            if (_pickedSlotView.TryGetComponent(out SelectableHeroSlotDOTweenViewMB view)) view.Select();
        });

        // The three slots sit at x = -3, 0 and 3 and are named A, B and C.
        for (var i = 0; i < 3; i++) {
            var position = new Vector3(-3 + 3 * i, 0);
            var slotObject = New("ABC"[i].ToString(), position);
            slotObject.layer = SlotLayer;
            // With radius 1, a slot is hit within 60 pixels of its centre on screen.
            slotObject.AddComponent<SphereCollider>().radius = 1;
            var slot = Slots[i] = slotObject.AddComponent<HeroSlotMB>();
            Set(slot, ("TargetPoint", New("Target Point", position, slotObject.transform).transform));
            var slotSprite = slotObject.AddComponent<SpriteRenderer>();
            // The slot's material starts fully transparent.
            slotSprite.material.color.a = 0;
            Set(slotObject.AddComponent<SelectableHeroSlotDOTweenViewMB>(), ("_fadeDuration", new FloatReference(0.5f)), ("_fadeEase", Ease.OutQuad),
                ("_selectionColor", new Color(1, 0.8f, 0.2f)), ("_spriteRenderer", slotSprite));

            var markerObject = New("Marker", position, slotObject.transform);
            var markerSprite = New("Sprite", position, markerObject.transform).AddComponent<SpriteRenderer>();
            markerSprite.material.color.a = 0;
            // The marker's sprite object starts inactive.
            markerSprite.gameObject.SetActive(false);
            var marker = Markers[i] = markerObject.AddComponent<SimpleDOTweenHeroSlotViewMB>();
            Set(marker, ("_selfSlot", slot), ("_renderer", markerSprite), ("_scaleTweenDuration", new FloatReference(0.5f)),
                ("_scaleTweenEase", Ease.InOutSine), ("_visibleScaleMultiplier", new FloatReference(1.2f)), ("_fadeInDuration", new FloatReference(0.25f)),
                ("_fadeInEase", Ease.OutQuad), ("_fadeOutDuration", new FloatReference(0.25f)), ("_fadeOutEase", Ease.OutQuad));
            slot.HeroLinked += hero => {
                Print($"slot {Name(slot)} linked hero {Number(hero)}");
                // Once a slot holds a hero, its marker is hidden.
                marker.Hide();
            };
            slot.HeroUnlinked += hero => Print($"slot {Name(slot)} unlinked hero {Number(hero)}");

            // Only A and B get a FilledHeroSlotMB with the prefab and spawn list; C gets none.
            if (i < 2)
                Set(slotObject.AddComponent<FilledHeroSlotMB>(), ("_selfSlot", slot), ("_heroPrefab", heroPrefab), ("_spawnPointRuntimeSet", spawnPoints));
        }

        // The object is parented to Holder at (5, 5) and keeps its world position (6, 5), so its
        // local offset is (1, 0). PrintState reports its parent each line.
        Unparented = New("Loose Object", new Vector3(6, 5), New("Holder", new Vector3(5, 5)).transform).transform;
        Unparented.gameObject.AddComponent<UnparentSelfMB>();

        // Play runs Awake and OnEnable on every live root's behaviours. The prefab is skipped
        // because Asset took it out of the scene.
        Engine.Play();
        foreach (var slot in Slots) {
            // This prints the pixels to pass to select and send. A at (-3, 0) gives (-3 · 60 +
            // 400, 300) = 220 300, B gives 400 300 and C gives 580 300.
            var screen = camera.WorldToScreenPoint(slot.TargetPoint.position);
            Print($"slot {Name(slot)} on screen at {screen.x:0} {screen.y:0}");
        }
        // One frame runs every Start before the first command, so anything spawned there already
        // exists.
        Engine.Frame(1 / 60f);
    }

    /// <summary>One flag is the fighter's fighting state, a movement block and a selection block.</summary>
    static HeroMB BuildHeroPrefab() {
        var go = new GameObject("Hero") { layer = HeroLayer };
        // The one BoolReference goes into three fields. The host's Instantiate maps it to a single
        // copy per hero, so each spawned hero's three fields stay linked.
        var fighting = new BoolReference();
        var hero = go.AddComponent<HeroMB>();
        Set(go.AddComponent<HeroUnitMB>(), ("_moveToSlotSpeed", new FloatReference(4)), ("_moveToSlotEase", Ease.Linear),
            ("_movementBlocks", new[] { fighting }), ("SelfHero", hero));
        Set(go.AddComponent<SelectableHeroMB>(), ("_selectionBlocks", new[] { fighting }));
        Set(go.AddComponent<FighterHeroMB>(), ("_selfAnimator", go.AddComponent<Animator>()), ("_isFighting", fighting),
            ("_fightingAnimParams", new[] { new StringReference { Value = FightingParam } }),
            ("_fightingAnimStates", new[] { new StringReference { Value = FightingState } }));
        go.AddComponent<OutOfBoundsHeroMB>();
        go.AddComponent<SphereCollider>();
        // Asset comes last so all components are already added. From here the prefab gets no
        // lifecycle calls and no search finds it.
        Engine.Asset(go);
        return hero;
    }

    void OnHeroCreated(HeroMB hero) {
        // The first Number call for a new hero appends it to Heroes, so heroes are numbered from 1
        // in the order this runs.
        var n = Number(hero);
        Print($"hero {n} created");
        var unit = hero.GetComponent<HeroUnitMB>();
        unit.StartedMovementToSlot += slot => Print($"hero {n} started moving to slot {Name(slot)}");
        unit.StoppedMovementToSlot += slot => Print($"hero {n} stopped moving to slot {Name(slot)}");
        unit.ReachedSlot += slot => {
            // The reached slot becomes the unit's current slot before the line is printed.
            unit.SetCurrentSlotToTarget();
            Print($"hero {n} reached slot {Name(slot)}");
        };
        var selectable = hero.GetComponent<SelectableHeroMB>();
        Get<UnityEvent>(selectable, "_onSelected").AddListener(() => {
            Print($"hero {n} selected");
            // FindObjectsOfType only sees objects active in the hierarchy, so every marker in the
            // live scene is shown.
            Array.ForEach(Object.FindObjectsOfType<SimpleDOTweenHeroSlotViewMB>(), x => x.Show());
        });
        Get<UnityEvent>(selectable, "_onSelectedAgain").AddListener(() => Print($"hero {n} selected again"));
        Get<UnityEvent>(selectable, "_onDeselected").AddListener(() => {
            Print($"hero {n} deselected");
            Array.ForEach(Object.FindObjectsOfType<SimpleDOTweenHeroSlotViewMB>(), x => x.Hide());
        });
        var fighter = hero.GetComponent<FighterHeroMB>();
        fighter.FightStarted += () => Print($"hero {n} fight started");
        fighter.ShotTaken += () => Print($"hero {n} took a shot");
        hero.GetComponent<OutOfBoundsHeroMB>().PositionOutOfBounds += () => Print($"hero {n} out of bounds");
    }

    public void Command(string line) {
        try {
            if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) Print(Usage);
        } catch (Exception e) when (e is FormatException or ArgumentException or InvalidOperationException or OverflowException) {
            Print(Usage);
        }
        // State is printed after every line, including rejected ones.
        PrintState();
    }

    bool Run(string[] args) {
        // An empty line gives null here and falls to default, which returns false so usage is
        // printed.
        switch (args.FirstOrDefault()) {
            case "select" when args.Length == 3:
                Point(args);
                Print($"hero picked: {_pointerHeroSelector.TrySelect(out _)}");
                return true;
            case "send" when args.Length == 3:
                Point(args);
                Print($"slot picked: {_pointerSlotSelector.TrySelect(out _)}");
                return true;
            case "deselect" when args.Length == 1:
                HeroSelector.DeselectCurrent();
                return true;
            case "wait" when args.Length == 2:
                // Seconds times 60, rounded, gives the frame count: "wait 0.5" runs 30 frames and
                // zero or negative runs none.
                for (var i = (int)Math.Round(float.Parse(args[1]) * 60); i > 0; i--) Engine.Frame(1 / 60f);
                return true;
            case "anim" when args.Length == 4 && args[3] is "on" or "off":
                Hero(args[1]).GetComponent<Animator>().SetBool(args[2], args[3] == "on");
                return true;
            case "shot" when args.Length == 2:
                Hero(args[1]).GetComponent<FighterHeroMB>().TakeShot();
                return true;
            case "out" when args.Length == 2:
                Hero(args[1]).GetComponent<OutOfBoundsHeroMB>().OnPositionOutOfBounds();
                return true;
            case "lock" when args.Length == 2:
                // When Lock or Unlock returns false, Command prints usage as for a bad command.
                return Slot(args[1]).Lock();
            case "unlock" when args.Length == 2:
                return Slot(args[1]).Unlock();
            case "stop" when args.Length == 2:
                Print($"stopped: {Hero(args[1]).GetComponent<HeroUnitMB>().Stop()}");
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only x and y are set; z stays 0. The pointer selectors' next TrySelect reads it.
    /// </summary>
    static void Point(string[] args) => Input.mousePosition = new Vector3(float.Parse(args[1]), float.Parse(args[2]));
    /// <summary>
    /// Numbers are 1-based, so "1" is Heroes[0]; 0 or past the end throws
    /// ArgumentOutOfRangeException, which Command catches.
    /// </summary>
    HeroMB Hero(string number) => Heroes[int.Parse(number) - 1];
    /// <summary>
    /// The match ignores case, so "a" finds A; no match throws InvalidOperationException from
    /// Single.
    /// </summary>
    HeroSlotMB Slot(string name) => Slots.Single(x => Name(x) == name.ToUpperInvariant());

    void PrintState() {
        foreach (var hero in Heroes) {
            var unit = hero.GetComponent<HeroUnitMB>();
            Print($"hero {Number(hero)}: at {hero.transform.position} current {Name(unit.CurrentSlot)} target {Name(unit.TargetSlot)} " +
                $"moving {unit.IsGoingToSlot} selected {hero.GetComponent<SelectableHeroMB>().IsSelected} fighting {hero.GetComponent<FighterHeroMB>().IsFighting}");
        }
        for (var i = 0; i < 3; i++)
            Print($"slot {Name(Slots[i])}: hero {(Slots[i].Hero ? Number(Slots[i].Hero) : "-")} locked {Slots[i].IsLocked} marker visible {Markers[i].IsVisible}");
        Print($"free slots: {string.Join(" ", HeroSlotUtility.GetFreeSlots().Select(Name))}");
        Print($"unparented object's parent: {Unparented.parent?.gameObject.name ?? "none"}");
    }

    void Print(string line) => _out.WriteLine(line);

    /// <summary>Heroes are numbered in spawn order: each is seen first when its slot links it.</summary>
    object Number(Component hero) {
        // Any component on the hero works, because its HeroMB is looked up first; Contains keeps a
        // hero from being added twice.
        var heroMB = hero.GetComponent<HeroMB>();
        if (!Heroes.Contains(heroMB)) Heroes.Add(heroMB);
        return Heroes.IndexOf(heroMB) + 1;
    }

    /// <summary>
    /// A null or destroyed slot prints as "-".
    /// </summary>
    static string Name(HeroSlotMB slot) => slot ? slot.gameObject.name : "-";

    static GameObject New(string name, Vector3 position, Transform parent = null) {
        var go = new GameObject(name);
        // The parent is set before the position, so the position given is in world space.
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    static FieldInfo Field(object target, string name) {
        // DeclaredOnly sees one type's fields at a time, so the loop walks base types for
        // inherited private fields.
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var type = target.GetType(); type != null; type = type.BaseType)
            if ((type.GetField(name, Flags) ?? type.GetField($"<{name}>k__BackingField", Flags)) is { } field) return field;
        // This exception is not in Command's catch filter; it only matters while the constructor
        // builds the scene.
        throw new MissingFieldException(target.GetType().Name, name);
    }

    static void Set(object target, params (string Name, object Value)[] fields) {
        // A value of the wrong type makes SetValue throw ArgumentException.
        foreach (var (name, value) in fields) Field(target, name).SetValue(target, value);
    }

    static T Get<T>(object target, string name) => (T)Field(target, name).GetValue(target);
}
