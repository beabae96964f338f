/*
 * Assembles the cookie level entirely from code. Build makes a root Canvas, attaches
 * CookingGameView with a DecorationUI beside it, creates the controller and manager, and then
 * fills the view's and DecorationUI's fields with the objects it creates. The helpers at the end
 * make named arrays of objects or buttons, with the index in each name, and dragged items that
 * carry a tag and a disabled collider of a chosen type. Click listeners are wired here, and two
 * private color arrays are set by reflection.
 */
using System.Reflection;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Builds the "Cookie" scene: the kitchen (ingredients, pan, board, cutters, stove, plate), the
/// shape list, the decorating panels with their buttons, Marie eating, the decorations' store,
/// and the level's view, controller and manager.
/// </summary>
public static class CookieScene
{
    public static void Build()
    {
        // No Canvas component is added to this root here; it only serves as the parent of
        // everything Build creates.
        Transform canvas = new GameObject("Canvas").transform;
        CookingGameView view = Make<CookingGameView>("CookingGame", canvas);
        // DecorationUI sits on the same GameObject as the view, so both are enabled and destroyed
        // together.
        DecorationUI ui = view.gameObject.AddComponent<DecorationUI>();
        // The controller gets its view through viewCooking; the manager has no link set here.
        Make<CookingGameController>("CookingGameController", canvas).viewCooking = view;
        Make<CookingGameManager>("CookingGameManager", canvas);
        Decorations(canvas);

        view.mainCanvas = Make("mainCanvas", canvas);
        Transform main = view.mainCanvas.transform;
        // The home and help buttons hang from the root, not from mainCanvas, so turning mainCanvas
        // off does not deactivate them.
        view.homeButton = Make<Button>("homeButton", canvas);
        view.helpButton = Make<Button>("helpButton", canvas);
        view.stars = new ParticleSystem[6];
        // Twelve hint hands, tipHand[0] to tipHand[11], all start inactive.
        view.tipHand = Objects("tipHand", 12, canvas, false);
        view.tipArrow = Make("tipArrow", canvas, false);

        // Each dragged item carries the tag and the collider its drop target checks; the
        // colliders are off until the item is picked up.
        view.pan = Make<Button>("pan", main);
        view.flour = Item<BoxCollider2D>("flour", "Flour", main, true);
        // The sugar button itself has no tag or collider. The sugarCube created after it, inactive
        // at first, carries the Sugar tag.
        view.sugar = Make<Button>("sugar", main);
        view.sugarCube = Item<BoxCollider2D>("sugarCube", "Sugar", main, false);
        view.egg = Item<CapsuleCollider2D>("egg", "Egg", main, true);
        view.kettle = Item<BoxCollider2D>("kettle", "Kettle", main, true);
        // Six shadows start active; the next lines hide the fourth and sixth, at indexes 3 and 5.
        view.shadows = Objects("shadows", 6, main, true);
        view.shadows[3].SetActive(false);
        view.shadows[5].SetActive(false);
        view.ingredientsInPan = Buttons("ingredientsInPan", 4, main, false);
        view.flourPouringFrame1 = Make("flourPouringFrame1", main, false);
        view.flourPouringFrame2 = Make("flourPouringFrame2", main, false);
        view.flourPouringFrame3 = Make("flourPouringFrame3", main, false);
        view.flourPouringFrame4 = Make("flourPouringFrame4", main, false);
        view.flourPouringFrame5 = Make("flourPouringFrame5", main, false);
        // Frame arrays start inactive, with each element named by its index, as waterFrames[0] to
        // waterFrames[4].
        view.waterFrames = Objects("waterFrames", 5, main, false);
        view.brokenEgg = Make("brokenEgg", main, false);
        view.eggFrames = Objects("eggFrames", 5, main, false);
        view.whisk = Item<PolygonCollider2D>("whisk", "Whisk", main, true);
        view.dough = Item<CircleCollider2D>("dough", "Dough", main, false);
        view.panMixtureFrames = Objects("panMixtureFrames", 3, main, false);
        view.woodenBoard = Make<Button>("woodenBoard", main);
        view.pin = Item<BoxCollider2D>("pin", "Pin", main, false);
        view.doughFrames = Buttons("doughFrames", 5, main, false);

        // The shape list: one CookingScrollDrag item per shape, named as ShapeNavigated reads
        // them; the fish is sold with the decorations.
        view.shapePanel = Make("shapePanel", main);
        view.shapeScroll = Make("shapeScroll", view.shapePanel.transform).GetComponent<RectTransform>();
        // The list's two pages sit at y 150 and -150, the arrows' limits; it opens on the first.
        view.shapeScroll.anchoredPosition = new Vector2(0f, 150f);
        string[] shapes = { "Heart", "Butterfly", "Bell", "Duck", "Fish" };
        // shapeButtons follows the shapes array, so index 4 is the Fish button that gets the lock
        // image below.
        view.shapeButtons = new Button[shapes.Length];
        for (int i = 0; i < shapes.Length; i++)
        {
            view.shapeButtons[i] = Make<Button>(shapes[i] + "Button", view.shapeScroll);
            view.shapeButtons[i].gameObject.AddComponent<CookingScrollDrag>().vertical = false;
        }
        Make("imgLock", view.shapeButtons[4].transform);
        view.shapeUp = Make<Button>("shapeUp", view.shapePanel.transform);
        // The up arrow passes 0 and the down arrow passes 1 to the same handler.
        view.shapeUp.onClick.AddListener(() => view.ShapeUpAndDownButton(0));
        view.shapeDown = Make<Button>("shapeDown", view.shapePanel.transform);
        view.shapeDown.onClick.AddListener(() => view.ShapeUpAndDownButton(1));

        // The cutters, in the order Heart, Fir, Bell, Squirrel, Fish, and the pieces each cuts.
        view.shapeGameObject = Make("shapeGameObject", main, false);
        string[] cutters = { "Heart", "Fir", "Bell", "Squirrel", "Fish" };
        view.shapeObjects = new Button[cutters.Length];
        // shapeObjects keeps the cutters' order: 0 Heart, 1 Fir, 2 Bell, 3 Squirrel, 4 Fish, the
        // same order as the piece arrays below.
        for (int i = 0; i < cutters.Length; i++)
        {
            // Each cutter is tagged with its shape's name, starts inactive and has a disabled
            // BoxCollider2D.
            view.shapeObjects[i] = Item<BoxCollider2D>(cutters[i] + "Cutter", cutters[i], view.shapeGameObject.transform, false);
        }
        view.heartShapes = Buttons("heartShapes", 5, main, false);
        view.firShapes = Buttons("firShapes", 5, main, false);
        view.bellShapes = Buttons("bellShapes", 5, main, false);
        view.squirrelShapes = Buttons("squirrelShapes", 5, main, false);
        view.fishShapes = Buttons("fishShapes", 5, main, false);
        view.panOnGas = Make<Button>("panOnGas", main);
        // The three cookies are plain Images created inactive, while the three ready cookies start
        // active.
        view.cookies = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            view.cookies[i] = Make<Image>("cookies[" + i + "]", main, false);
        }
        view.readyCookies = Objects("readyCookies", 3, main, true);
        view.cookieTouch = Make<Button>("cookieTouch", main);

        // The plate outlives the kitchen: it carries the baked cookies, then the decorated ones
        // to Marie. The first cooked cookie of each shape is the one dragged, collider on.
        view.plateCanvas = Make("plateCanvas", canvas);
        // The plate starts inactive under plateCanvas, which is a child of the root, so hiding
        // mainCanvas does not deactivate it.
        view.plate = Make<Button>("plate", view.plateCanvas.transform, false);
        Transform plate = view.plate.transform;
        // Each cooked array has six objects under the plate, all inactive at first.
        view.cookedHeartShapes = Cooked("cookedHeartShapes", "CookedHeart", plate);
        view.cookedFirShapes = Cooked("cookedFirShapes", "CookedFir", plate);
        view.cookedBellShapes = Cooked("cookedBellShapes", "CookedBell", plate);
        view.cookedSquirrelShapes = Cooked("cookedSquirrelShapes", "CookedSquirrel", plate);
        view.cookedFishShapes = Cooked("cookedFishShapes", "CookedFish", plate);
        // Five decorated cookies start active on the plate.
        view.decoratedCookies = Buttons("decoratedCookies", 5, plate, true);

        // Decorating: the kind buttons open their panel; glazes, sprinkles and toppings show on
        // the cookie, and the brush paints on its glaze's mask, which Trash clears; the second
        // topping is unlocked by an ad, the third sold in the store. btnUp/btnDown scroll the
        // glaze, brush and topping lists.
        view.decPanel = Make("decPanel", canvas);
        Transform dec = view.decPanel.transform;
        view.typeChoosingPanel = Make("typeChoosingPanel", dec);
        view.choosingPanel = Make("choosingPanel", dec);
        view.itemPanel = Make("itemPanel", dec);
        Device.MarkOffScreen(view.typeChoosingPanel);
        Device.MarkOffScreen(view.choosingPanel);
        // itemShape holds five holders with one glaze button in each, in Heart, Butterfly, Bell,
        // Duck, Fish order, the same as the shape list.
        view.itemShape = Objects("itemShape", 5, view.itemPanel.transform, false);
        view.heartGlaze = Make<Button>("heartGlaze", view.itemShape[0].transform);
        view.butterflyGlaze = Make<Button>("butterflyGlaze", view.itemShape[1].transform);
        view.bellGlaze = Make<Button>("bellGlaze", view.itemShape[2].transform);
        view.duckGlaze = Make<Button>("duckGlaze", view.itemShape[3].transform);
        view.fishGlaze = Make<Button>("fishGlaze", view.itemShape[4].transform);
        // Each brush mask is a child of its glaze button, so it moves and hides with that glaze.
        ui.heartMaskBrush = Make("heartMaskBrush", view.heartGlaze.transform);
        ui.butterflyMaskBrush = Make("butterflyMaskBrush", view.butterflyGlaze.transform);
        ui.bellMaskBrush = Make("bellMaskBrush", view.bellGlaze.transform);
        ui.duckMaskBrush = Make("duckMaskBrush", view.duckGlaze.transform);
        ui.fishMaskBrush = Make("fishMaskBrush", view.fishGlaze.transform);
        view.decorationDoneButton = Make<Button>("decorationDoneButton", dec, false);
        view.btnUp = Make<Button>("btnUp", view.choosingPanel.transform);
        // As with the shape arrows, btnUp passes 0 and btnDown passes 1.
        view.btnUp.onClick.AddListener(() => view.ScrollButton(0));
        view.btnDown = Make<Button>("btnDown", view.choosingPanel.transform);
        view.btnDown.onClick.AddListener(() => view.ScrollButton(1));
        string[] kinds = { "Glaze", "Sprinkle", "Decoration" };
        ui.buttons = new Button[kinds.Length];
        ui.panels = new GameObject[kinds.Length];
        for (int i = 0; i < kinds.Length; i++)
        {
            // The loop variable is copied so each listener keeps its own index. Capturing i
            // directly would give every button the final value, 3.
            int k = i;
            ui.buttons[i] = Make<Button>("btn" + kinds[i], view.typeChoosingPanel.transform);
            ui.buttons[i].onClick.AddListener(() => ui.NavigateTo(k));
            // Only the Glaze panel, where i == 0, starts active, so the decorating panel opens on
            // glazes.
            ui.panels[i] = Make("pnl" + kinds[i], view.choosingPanel.transform, i == 0);
        }
        // The glaze and brush lists both sit in panel 0 and the topping list in panel 2. The
        // sprinkle buttons go straight into panel 1.
        view.glazeScrollProduct = Make("glazeScrollProduct", ui.panels[0].transform);
        view.brushScrollProduct = Make("brushScrollProduct", ui.panels[0].transform);
        view.decorationScrollProduct = Make("decorationScrollProduct", ui.panels[2].transform);
        Transform item = view.itemPanel.transform;
        // A one-element array holds a single inactive glaze object under the item panel.
        ui.glaze = Objects("glaze", 1, item, false);
        ui.glazeButtons = Buttons("glazeButtons", 3, view.glazeScrollProduct.transform, true);
        // color is a private instance field of DecorationUI, so it is set by reflection, with
        // three entries for the three glaze buttons. If the field is renamed, GetField returns
        // null and SetValue then throws NullReferenceException.
        typeof(DecorationUI).GetField("color", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ui,
            new[] { new Color(1f, 0.6f, 0.75f), new Color(0.45f, 0.25f, 0.1f), new Color(1f, 0.9f, 0.3f) });
        view.brushButton = Make<Button>("brushButton", view.brushScrollProduct.transform);
        view.brushColorButtons = Buttons("brushColorButtons", 3, view.brushScrollProduct.transform, true);
        // The same applies to CookingGameView's private brushColor, which gets three entries for
        // the three brush color buttons.
        typeof(CookingGameView).GetField("brushColor", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view,
            new[] { new Color(1f, 0f, 0f), new Color(0f, 0.6f, 0f), new Color(0f, 0f, 1f) });
        // Each sprinkle array has one object, and there is one array per sprinkle button.
        ui.sprinkle = Objects("sprinkle", 1, item, false);
        ui.sprinkle1 = Objects("sprinkle1", 1, item, false);
        ui.sprinkle2 = Objects("sprinkle2", 1, item, false);
        ui.sprinkle3 = Objects("sprinkle3", 1, item, false);
        ui.sprinkleButtons = Buttons("sprinkleButtons", 4, ui.panels[1].transform, true);
        // Five topping arrays of three inactive objects each sit on the item panel.
        ui.decoration = Objects("decoration", 3, item, false);
        ui.decoration1 = Objects("decoration1", 3, item, false);
        ui.decoration2 = Objects("decoration2", 3, item, false);
        ui.decoration3 = Objects("decoration3", 3, item, false);
        ui.decoration4 = Objects("decoration4", 3, item, false);
        ui.decorationButtons = Buttons("decorationButtons", 3, view.decorationScrollProduct.transform, true);
        Make("imgAd", ui.decorationButtons[1].transform);
        Make("imgLock", ui.decorationButtons[2].transform);
        for (int i = 0; i < 3; i++)
        {
            // This is the same copy as above, so glaze button k and decoration button k call their
            // handlers with k.
            int k = i;
            ui.glazeButtons[i].onClick.AddListener(() => ui.GlazeNavigatinon(k));
            ui.decorationButtons[i].onClick.AddListener(() => ui.DecorationNavigation(k));
        }
        // The four sprinkle buttons each call their own method instead of one indexed handler.
        ui.sprinkleButtons[0].onClick.AddListener(ui.SprinkleNavigation);
        ui.sprinkleButtons[1].onClick.AddListener(ui.Sprinkle1Navigation);
        ui.sprinkleButtons[2].onClick.AddListener(ui.Sprinkle2Navigation);
        ui.sprinkleButtons[3].onClick.AddListener(ui.Sprinkle3Navigation);
        // The trash button is kept in no field; its listener is its only link.
        Make<Button>("btnTrash", view.choosingPanel.transform).onClick.AddListener(ui.TrashNavigation);

        // Marie eating, shown after decorating, with the Done button of the level's end.
        view.mashaEatingBackgroundCanvas = Make("mashaEatingBackgroundCanvas", canvas, false);
        view.mashaEatingCanvas = Make("mashaEatingCanvas", canvas, false);
        Transform eating = view.mashaEatingCanvas.transform;
        // Only the animation's GameObject is kept, in MarieEating.
        view.MarieEating = Make<SkeletonAnimation>("MarieEating", eating).gameObject;
        view.MarieEatingTrigger = Make<Button>("MarieEatingTrigger", eating);
        view.doneButton = Make<Button>("doneButton", eating, false);
    }

    /// <summary>
    /// Creates a button, tags it, and adds a collider of type T that starts disabled. The tag must
    /// be defined in the project's Tag Manager, or setting it throws a UnityException.
    /// </summary>
    static Button Item<T>(string name, string tag, Transform parent, bool active) where T : Collider2D
    {
        Button item = Make<Button>(name, parent, active);
        item.gameObject.tag = tag;
        item.gameObject.AddComponent<T>().enabled = false;
        return item;
    }

    /// <summary>
    /// Of the six objects, element 0 alone gets the tag and a BoxCollider2D, which is enabled when
    /// added.
    /// </summary>
    static GameObject[] Cooked(string name, string tag, Transform plate)
    {
        GameObject[] cooked = Objects(name, 6, plate, false);
        cooked[0].tag = tag;
        cooked[0].AddComponent<BoxCollider2D>();
        return cooked;
    }

    /// <summary>
    /// Names each element with its index in brackets, as shadows[0] to shadows[5] for a count of 6.
    /// A count of 0 gives an empty array.
    /// </summary>
    static GameObject[] Objects(string name, int count, Transform parent, bool active)
    {
        var objects = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            objects[i] = Make(name + "[" + i + "]", parent, active);
        }
        return objects;
    }

    /// <summary>
    /// Works the same as Objects but returns the Button components.
    /// </summary>
    static Button[] Buttons(string name, int count, Transform parent, bool active)
    {
        var buttons = new Button[count];
        for (int i = 0; i < count; i++)
        {
            buttons[i] = Make<Button>(name + "[" + i + "]", parent, active);
        }
        return buttons;
    }
}
