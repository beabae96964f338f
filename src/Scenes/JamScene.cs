using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Builds the "Jam" scene: the basket game, the kitchen where the jam is cooked and poured, the
/// bear fed with it, the level's buttons and Marie. The items a level drags carry the tags the
/// view's trigger dispatch compares; those it drops on hold the colliders it hits.
/// </summary>
public static class JamScene
{
    public static void Build()
    {
        Transform canvas = new GameObject("Canvas").transform;
        JamGameView view = Make<JamGameView>("JamGame", canvas);
        Make<JamGameController>("JamGameController", canvas);
        Make<JamGameManager>("JamGameManager", canvas);

        view.backgroundCanvas = Make("backgroundCanvas", canvas);
        view.gameCanvas = Make("gameCanvas", canvas);
        view.bearCanvas = Make("bearCanvas", canvas, false);
        view.bearSpoonCanvas = Make("bearSpoonCanvas", canvas, false);
        Transform game = view.gameCanvas.transform;
        Transform bear = view.bearCanvas.transform;

        // The buttons lie outside the panels Marie blocks: the tutorial's Done button, shown at
        // the start, leads on from her first words.
        Transform buttons = Make("pnlButtons", canvas).transform;
        view.homeButton = Make<Button>("homeButton", buttons);
        view.helpButton = Make<Button>("helpButton", buttons);
        view.tutorialDoneButton = Make<Button>("tutorialDoneButton", buttons);
        view.doneButton = Make<Button>("doneButton", buttons, false);
        view.tipHand = Hidden("tipHand", 10, canvas);
        view.tipArrow = Make("tipArrow", canvas, false);
        view.objSparkling = Make("objSparkling", canvas, false);
        view.Marie = Make("Marie", canvas);
        view.viewSpeaker = Speaker(canvas, view.Marie, view.gameCanvas, view.bearCanvas, view.bearSpoonCanvas);

        // The basket game: the fruit symbols, the catches shown in the basket, and the basket,
        // whose collider meets the falling items.
        view.gamePanel = Make("gamePanel", game);
        view.basket = Make<Button>("basket", game);
        view.basket.gameObject.AddComponent<BoxCollider2D>();
        view.number = Make<Text>("number", game, false);
        view.arrow = new GameObject[2];
        view.otherIngredients = new GameObject[9];
        view.ingredientSymbol = Hidden("ingredientSymbol", 4, game);
        view.ingredientSymbolOnBasket = Hidden("ingredientSymbolOnBasket", 4, game);
        view.cherryInBasket = Hidden("cherryInBasket", 3, game);
        view.appleInBasket = Hidden("appleInBasket", 3, game);
        view.raspberryInBasket = Hidden("raspberryInBasket", 3, game);
        view.strawberryInBasket = Hidden("strawberryInBasket", 3, game);

        // The kitchen. A fruit taken from the basket follows the finger dragging basketTouch, and
        // a drag's trigger comes from the dragged object, so basketTouch carries the fruit's tag.
        view.basketTouch = Tagged<Button>("basketTouch", game, "CookingIngredient");
        view.basketTouch.gameObject.SetActive(false);
        view.ingredientCherry = Tagged<BoxCollider2D>("ingredientCherry", game, "CookingIngredient").gameObject;
        view.ingredientApple = Tagged<BoxCollider2D>("ingredientApple", game, "CookingIngredient").gameObject;
        view.ingredientRaspberry = Tagged<BoxCollider2D>("ingredientRaspberry", game, "CookingIngredient").gameObject;
        view.ingredientStrawberry = Tagged<BoxCollider2D>("ingredientStrawberry", game, "CookingIngredient").gameObject;
        foreach (GameObject fruit in new[] { view.ingredientCherry, view.ingredientApple, view.ingredientRaspberry, view.ingredientStrawberry })
        {
            fruit.SetActive(false);
        }
        view.kettle = Tagged<Button>("kettle", game, "Kettle");
        view.sugar = Tagged<Button>("sugar", game, "Sugar");
        view.scoop = Tagged<Button>("scoop", game, "Scoop");
        view.cap = Tagged<Button>("cap", game, "Cap");
        view.secondScoop = Tagged<Button>("secondScoop", game, "ScoopPlayer");
        view.pan = Make<Button>("pan", game).gameObject;
        view.pan.AddComponent<BoxCollider2D>();
        view.panTrigger = Tagged<BoxCollider2D>("panTrigger", view.pan.transform, "Pan").gameObject;
        view.stove = Make<Button>("stove", game, false);
        view.stove.gameObject.AddComponent<BoxCollider2D>();
        view.jamSlider = Make<Slider>("jamSlider", game);
        view.jamSlider.gameObject.AddComponent<BoxCollider2D>();
        // What slides in at its stage waits off-screen.
        foreach (Component item in new Component[] { view.kettle, view.sugar, view.scoop, view.cap, view.secondScoop, view.pan.transform, view.jamSlider })
        {
            Device.MarkOffScreen(item.gameObject);
        }
        view.bluePanFront = Make<SpriteRenderer>("bluePanFront", game, false);
        view.waterFrames = Hidden("waterFrames", 5, game);
        view.ingredientsInPan = Hidden("ingredientsInPan", 1, game);
        view.cherryInpan = Hidden("cherryInpan", 3, game);
        view.raspberryInpan = Hidden("raspberryInpan", 3, game);
        view.appleInpan = Hidden("appleInpan", 5, game);
        view.strawberryInpan = Hidden("strawberryInpan", 5, game);
        view.jamFrames = Hidden("jamFrames", 7, game);
        view.stickers = Hidden("stickers", 4, game);

        // The bear: its jar and its mouth, which takes the spoon only once the spoon holds jam.
        view.bearJamSlider = Tagged<Slider>("bearJamSlider", bear, "Jam");
        view.bearJamSlider.value = 1f;
        view.bearMouth = Tagged<Button>("bearMouth", bear, "Bear");
        view.bearMouth.GetComponent<BoxCollider2D>().enabled = false;
        view.bearJamSticker = Hidden("bearJamSticker", 4, bear);
        view.woodenSpoon = Make<Button>("woodenSpoon", view.bearSpoonCanvas.transform);
        view.jamInSpoon = Make("jamInSpoon", view.woodenSpoon.transform, false);
    }

    /// <summary>
    /// An object with its component, its tag and, for what is dragged or dropped on, a collider.
    /// </summary>
    static T Tagged<T>(string name, Transform parent, string tag) where T : Component
    {
        T component = Make<T>(name, parent);
        component.gameObject.tag = tag;
        if (!(component is Collider2D))
        {
            component.gameObject.AddComponent<BoxCollider2D>();
        }
        return component;
    }

    /// <summary>
    /// The elements of an array field, named as the filler names them, starting hidden.
    /// </summary>
    static GameObject[] Hidden(string field, int count, Transform parent)
    {
        var items = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            items[i] = Make(field + "[" + i + "]", parent, false);
        }
        return items;
    }
}
