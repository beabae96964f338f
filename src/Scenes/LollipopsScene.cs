using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Builds the "Lollipops" scene: the kitchen (syrup, shape list, form, sticks, fridge), Marie eating
/// and the teeth brushing, the common buttons and tip hands, the level's lock screen and the
/// decorations' store pop-up for the locked shapes.
/// </summary>
public static class LollipopsScene
{
    public static void Build()
    {
        Transform canvas = new GameObject("Canvas").transform;
        LollipopsGameView view = Make<LollipopsGameView>("LollipopsGameView", canvas);
        Make<LollipopsGameController>("LollipopsGameController", canvas);
        Make<LollipopsGameManager>("LollipopsGameManager", canvas);
        typeof(LollipopsGameView).GetField("lollipopsColors", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, new Color[5]);

        Transform common = Make("Common", canvas).transform;
        view.homeButton = Make<Button>("homeButton", common);
        view.helpButton = Make<Button>("helpButton", common);
        view.helpButton.onClick.AddListener(view.TipsOff);
        view.doneButton = Make<Button>("doneButton", common, false);
        view.tipHand = Many("tipHand", 13, common);
        view.tipArrow = Make("tipArrow", common, false);
        view.Marie = Make("Marie", canvas, false);
        view.MarieSpeech = Make("MarieSpeech", canvas, false);
        view.objSparkling = Make("objSparkling", canvas, false);
        for (int i = 0; i < 12; i++)
        {
            Make<Image>("sparkle" + i, view.objSparkling.transform);
        }

        // The kitchen: the ingredients are dropped on the pan (2D triggers, by tag), the pan on the
        // form; the sugar button hands a cube to the drag.
        view.gameCanvas = Make("gameCanvas", canvas);
        Transform game = view.gameCanvas.transform;
        view.pan = Item("pan", "Pan", game, true);
        view.kettle = Item("kettle", "Kettle", game, false);
        view.jam = Item("jam", "Jam", game, false);
        view.scoop = Item("scoop", "Scoop", game, false);
        view.sugar = Make<Button>("sugar", game);
        view.sugarCube = Make("sugarCube", game, false);
        view.sugarCube.tag = "Sugar";
        view.sugarCube.AddComponent<BoxCollider2D>().enabled = false;
        view.form = Make<Button>("form", game);
        view.form.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        view.lollipopShapes = Many("lollipopShapes", 5, view.form.transform);
        view.ingredientsInPan = Many("ingredientsInPan", 3, view.pan.transform);
        view.panMixtureFrames = Many("panMixtureFrames", 5, view.pan.transform);
        view.waterFrames = Many("waterFrames", 5, game);
        view.jamFrames = Many("jamFrames", 7, game);
        view.fireStove = Make("fireStove", game, false);
        view.sticks = Many("sticks", 3, view.form.transform);
        view.sticksButton = Make<Button>("sticksButton", game, false);
        view.stickInCup = Make("stickInCup", game, false);
        view.circleSlider = new Slider[3];
        view.chickenSlider = new Slider[3];
        view.leavesSlider = new Slider[3];
        view.heartSlider = new Slider[3];
        view.starSlider = new Slider[3];

        // The shape list: five shapes, the last two locked (one by an ad, one by the store), with
        // its up and down buttons.
        view.lollipopPanel = Make("lollipopPanel", game);
        ScrollRectEx list = Make<ScrollRectEx>("shapeList", view.lollipopPanel.transform);
        list.horizontal = false;
        view.shapeScrollProduct = Make("shapeScrollProduct", list.transform);
        list.content = view.shapeScrollProduct.GetComponent<RectTransform>();
        view.lollipopButtons = new Button[5];
        for (int i = 0; i < 5; i++)
        {
            view.lollipopButtons[i] = Make<Button>(i == 0 ? "Lollipop" : "Lollipop" + i, view.shapeScrollProduct.transform);
        }
        Make("imgAd", view.lollipopButtons[3].transform);
        Make("imgLock", view.lollipopButtons[4].transform);
        Make<Button>("btnUp", view.lollipopPanel.transform).onClick.AddListener(() => view.ScrollButton(1));
        Make<Button>("btnDown", view.lollipopPanel.transform).onClick.AddListener(() => view.ScrollButton(0));
        // What slides in at its stage waits off-screen; the scoop, which slides in to x 0, at x 2000.
        view.scoop.transform.localPosition = new Vector3(2000f, 0f, 0f);
        foreach (Component item in new Component[] { view.kettle, view.jam, view.scoop, view.sugar, view.form, view.lollipopPanel.transform })
        {
            Device.MarkOffScreen(item.gameObject);
        }

        // Marie eating: the lollipops of the chosen shape are fed to her trigger; then her mouth
        // close-up, with the bacteria to tap and the dirty spots to brush.
        view.MarieEatingBackgroundCanvas = Make("MarieEatingBackgroundCanvas", canvas, false);
        Transform mouth = view.MarieEatingBackgroundCanvas.transform;
        view.toothBrushButton = Make<Button>("toothBrushButton", mouth);
        view.MarieMouth = Make("MarieMouth", mouth, false);
        view.toothBrushingBackground = Make("toothBrushingBackground", mouth, false);
        view.bacteries = Buttons("bacteries", 7, view.toothBrushingBackground.transform);
        view.dirties = Buttons("dirties", 3, view.toothBrushingBackground.transform);
        view.MarieEatingCanvas = Make("MarieEatingCanvas", canvas, false);
        Transform eating = view.MarieEatingCanvas.transform;
        view.MarieEatingTrigger = Make<Button>("MarieEatingTrigger", eating);
        view.circle = Buttons("circle", 3, eating, false);
        view.chicken = Buttons("chicken", 3, eating, false);
        view.fir = Buttons("fir", 3, eating, false);
        view.heart = Buttons("heart", 3, eating, false);
        view.star = Buttons("star", 3, eating, false);

        LockScreen(canvas, StoreProduct.CookingLollipopsPack);
        Decorations(canvas);
    }

    /// <summary>
    /// An ingredient or the pan: a Button with its tag and a 2D collider, on only for the pan.
    /// </summary>
    static Button Item(string name, string tag, Transform parent, bool colliderOn)
    {
        Button item = Make<Button>(name, parent);
        item.tag = tag;
        item.gameObject.AddComponent<BoxCollider2D>().enabled = colliderOn;
        return item;
    }

    /// <summary>
    /// n objects named field[i], starting inactive.
    /// </summary>
    static GameObject[] Many(string field, int n, Transform parent)
    {
        var objects = new GameObject[n];
        for (int i = 0; i < n; i++)
        {
            objects[i] = Make(field + "[" + i + "]", parent, false);
        }
        return objects;
    }

    static Button[] Buttons(string field, int n, Transform parent, bool active = true)
    {
        var buttons = new Button[n];
        for (int i = 0; i < n; i++)
        {
            buttons[i] = Make<Button>(field + "[" + i + "]", parent, active);
        }
        return buttons;
    }
}
