using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Builds the "Cleaning" scene: the room (trash in two groups and its two bins, the mop and its
/// water bucket, the towel, the dirt on the floor and on the wall, the things to sort with their
/// same-named slots), the fridge (its slots and the same-named products in the scroll list),
/// Marie, the level's view, controller and manager.
/// </summary>
public static class CleaningScene
{
    public static void Build()
    {
        Transform canvas = new GameObject("Canvas").transform;
        CleaningGameView view = Make<CleaningGameView>("Cleaning", canvas);
        Make<CleaningGameController>("CleaningController", canvas).viewMain = view;
        Make<CleaningGameManager>("CleaningManager", canvas);

        // The fridge canvas starts inactive: FridgeSorting shows it.
        view.objCanvasSorting = Make("objCanvasSorting", canvas, false);
        Transform sorting = view.objCanvasSorting.transform;
        view.objFridgeProduct = Make("objFridgeProduct", sorting);
        view.objScrollProduct = Make("objScrollProduct", Make("Viewport", Make("pnlScroll", sorting).transform).transform);
        Transform content = Make("Content", view.objScrollProduct.transform).transform;
        foreach (string name in new[] { "Milk", "Cheese", "Bread" })
        {
            Make("placed", Make<Button>(name, view.objFridgeProduct.transform).transform, false);
            Make<Button>(name, content);
        }

        view.objCanvasCleaning = Make("objCanvasCleaning", canvas);
        Transform room = view.objCanvasCleaning.transform;
        // The basket's trash is objTrash's first group, the bucket's the second.
        view.objTrash = Make("objTrash", room);
        Buttons(Make("BasketTrash", view.objTrash.transform).transform, "Paper", "Box");
        Buttons(Make("BucketTrash", view.objTrash.transform).transform, "Peel", "Bone");
        view.btnBasket = Make<Button>("btnBasket", room);
        Make("imgBasketLight", view.btnBasket.transform, false);
        view.btnBucket = Make<Button>("btnBucket", room);
        Make("imgBucketLight", view.btnBucket.transform, false);

        view.btnMop = Make<Button>("btnMop", room);
        Make("imgMopWet", Make("imgMop", view.btnMop.transform).transform, false);
        view.btnWaterBucket = Make<Button>("btnWaterBucket", room);
        view.objWaterBucket = Make("objWaterBucket", room, false);
        view.dirtFloor = Buttons(room, "dirtFloor[0]", "dirtFloor[1]", "dirtFloor[2]");
        view.btnTowel = Make<Button>("btnTowel", room);
        Make<Image>("imgTowelDirt", view.btnTowel.transform).color = new Color(1f, 1f, 1f, 0f);
        view.dirtWall = Buttons(room, "dirtWall[0]", "dirtWall[1]", "dirtWall[2]");

        // Each thing to sort has a slot of the same name in the list that drops in; one stands on
        // a shadow. The list starts inactive: Sorting shows it.
        view.objSortingProducts = Make("objSortingProducts", room);
        Buttons(view.objSortingProducts.transform, "Book", "Doll");
        Make<Button>("Ball", Make<Image>("BallShadow", view.objSortingProducts.transform).transform);
        Buttons(view.objSortingProducts.transform, "Car", "Cube");
        view.objSortingScrollProducts = Make("objSortingScrollProducts", room, false);
        Buttons(view.objSortingScrollProducts.transform, "Book", "Doll", "Ball", "Car", "Cube");

        view.btnDone = Make<Button>("btnDone", canvas, false);
        view.rtHand = Make<Image>("rtHand", canvas, false).GetComponent<RectTransform>();
        view.rtArrow = new[] { Make<Image>("rtArrow", canvas, false).GetComponent<RectTransform>() };
        view.objSparkling = Make("objSparkling", canvas, false);
        for (int i = 0; i < 3; i++)
        {
            Make<Image>("sparkle" + i, view.objSparkling.transform);
        }
        view.objMarie = Make("objMarie", canvas);
        view.viewSpeaker = Speaker(canvas, view.objMarie, view.objCanvasCleaning, view.objCanvasSorting);
    }

    static Button[] Buttons(Transform parent, params string[] names)
    {
        Button[] buttons = new Button[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            buttons[i] = Make<Button>(names[i], parent);
        }
        return buttons;
    }
}
