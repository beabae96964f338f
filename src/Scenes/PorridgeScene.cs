/*
 * Assembles the porridge level from code under a root Canvas: the view, controller and manager,
 * Marie with a speaker, then three stage canvases for finding items, filling the pan and feeding
 * the animals. The pan and feeding canvases are created inactive. Dragged items come from Held,
 * with a tag and a collider that stays off until the item is picked up. Feeding targets come from
 * Fed, with a tag and a collider left on.
 */
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Builds the "Porridge" scene: the seven hidden items and their list, the pan with its five
/// ingredients and the scoop, the five animals to feed, Marie, and the level's driver.
/// </summary>
public static class PorridgeScene
{
    public static void Build()
    {
        Transform canvas = new GameObject("Canvas").transform;
        PorridgeGameView view = Make<PorridgeGameView>("PorridgeGame", canvas);
        Make<PorridgeGameController>("PorridgeGameController", canvas);
        Make<PorridgeGameManager>("PorridgeGameManager", canvas);
        view.Marie = Make("Marie", canvas);
        view.viewSpeaker = Speaker(canvas, view.Marie, view.gameObject);

        view.homeButton = Make<Button>("homeButton", view.transform);
        view.helpButton = Make<Button>("helpButton", view.transform);
        view.doneButton = Make<Button>("doneButton", view.transform, false);
        // Fourteen hint hands, tipHand[0] to tipHand[13], all start inactive.
        view.tipHand = Inactive("tipHand", 14, view.transform);

        // ItemFinding: the hidden items, and the list they fly to, in its slot order.
        view.itemCanvas = Make("itemCanvas", view.transform);
        view.itemsContainer = Make("itemsContainer", view.itemCanvas.transform);
        Transform items = view.itemsContainer.transform;
        // The seven hidden buttons and the seven list entries below are created in the same order:
        // milk, scoop, pan, porridge, jam, sugar, raspberry.
        view.milkButton = Make<Button>("milkButton", items);
        view.scoopButton = Make<Button>("scoopButton", items);
        view.panButton = Make<Button>("panButton", items);
        view.porridgeButton = Make<Button>("porridgeButton", items);
        view.jamButton = Make<Button>("jamButton", items);
        view.sugarButton = Make<Button>("sugarButton", items);
        view.raspberryButton = Make<Button>("raspberryButton", items);
        view.shadows = new GameObject[8];
        view.hiddenArrows = new GameObject[6];
        view.hiddenObjectTipHand = Make("hiddenObjectTipHand", items, false);
        view.scrollTransform = Make("scrollTransform", view.itemCanvas.transform).transform;
        view.milk = Make("milk", view.scrollTransform);
        view.scoop = Make("scoop", view.scrollTransform);
        view.pan = Make("pan", view.scrollTransform);
        view.porridge = Make("porridge", view.scrollTransform);
        view.jam = Make("jam", view.scrollTransform);
        view.sugar = Make("sugar", view.scrollTransform);
        view.raspberry = Make("raspberry", view.scrollTransform);

        // PorridgeIngredients: the pan catches what is dropped on it by the dropped item's tag.
        view.porridgeBehindCanvas = Make("porridgeBehindCanvas", view.transform, false);
        view.porridgeFrontCanvas = Make("porridgeFrontCanvas", view.transform, false);
        Transform front = view.porridgeFrontCanvas.transform;
        view.c_pan = Make<Button>("c_pan", front);
        // The pan's BoxCollider2D stays enabled as added, unlike the colliders Held gives.
        view.c_pan.gameObject.AddComponent<BoxCollider2D>();
        view.c_porridge = Held("c_porridge", "Porridge", front);
        view.c_jam = Held("c_jam", "Jam", front);
        view.c_milk = Held("c_milk", "Milk", front);
        view.c_raspberry = Held("c_raspberry", "Raspberry", front);
        view.c_sugar = Held("c_sugar", "Sugar", front);
        view.c_scoop = Held("c_scoop", "Scoop", front);
        Device.MarkOffScreen(view.c_scoop.gameObject);
        view.ingredientShadows = new GameObject[6];
        // Four ingredient images and seven-frame milk and jam pours are all created inactive.
        view.ingredientsInPan = Inactive("ingredientsInPan", 4, front);
        view.milkFrames = Inactive("milkFrames", 7, front);
        view.jamFrames = Inactive("jamFrames", 7, front);

        // AnimalsFeeding: the scoop takes porridge from the pan and feeds whoever it touches.
        view.animalsFeedingCanvas = Make("animalsFeedingCanvas", view.transform, false);
        Transform animals = view.animalsFeedingCanvas.transform;
        // The feeding scoop uses Unity's built-in Untagged tag, so it shares no tag with the
        // feeding targets. Like the other held items, its collider is off until it is held.
        view.scoopForAnimals = Held("scoopForAnimals", "Untagged", animals);
        // This pan is a separate object from c_pan above, tagged Pan, with its collider on.
        view.panForAnimals = Fed("panForAnimals", "Pan", animals);
        view.hareFeed = Fed("hareFeed", "Hare", animals);
        view.wolf1Feed = Fed("wolf1Feed", "Wolf1", animals);
        view.wolf2Feed = Fed("wolf2Feed", "Wolf2", animals);
        view.squirrelFeed = Fed("squirrelFeed", "Squirrel", animals);
        view.hedgehogFeed = Fed("hedgehogFeed", "Hedgehog", animals);
        Device.MarkOffScreen(view.scoopForAnimals.gameObject);
        Device.MarkOffScreen(view.panForAnimals);
    }

    /// <summary>Something dragged: its collider is on only while it is held.</summary>
    static Button Held(string name, string tag, Transform parent)
    {
        Button button = Make<Button>(name, parent);
        button.gameObject.tag = tag;
        button.gameObject.AddComponent<BoxCollider2D>().enabled = false;
        return button;
    }

    /// <summary>Something the feeding scoop touches.</summary>
    static GameObject Fed(string name, string tag, Transform parent)
    {
        GameObject go = Make(name, parent);
        go.tag = tag;
        go.AddComponent<BoxCollider2D>();
        return go;
    }

    /// <summary>
    /// Each element is named with its index, as milkFrames[0] to milkFrames[6] for a count of 7,
    /// and is created inactive. A count of 0 gives an empty array.
    /// </summary>
    static GameObject[] Inactive(string field, int count, Transform parent)
    {
        var objects = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            objects[i] = Make(field + "[" + i + "]", parent, false);
        }
        return objects;
    }
}
