using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Builds the "DishWashing" scene: the washing, placing and robot canvases with their views, the
/// controller and manager that walk the stages, and the lock screen of the DishWashing pack.
/// </summary>
public static class DishWashingScene
{
    public static void Build()
    {
        Transform canvas = new GameObject("Canvas").transform;
        Make<DishWashingGameController>("DishWashingController", canvas);
        Make<DishWashingGameManager>("DishWashingManager", canvas);
        Washing(canvas);
        Placing(canvas);
        Robot(canvas);
        LockScreen(canvas, StoreProduct.DishWashingPack);
    }

    /// <summary>
    /// The basin filled layer by layer, the fairy's pour, and two plates, each with a clean look of
    /// its name on the clean stack.
    /// </summary>
    static void Washing(Transform canvas)
    {
        DishWashingView view = Make<DishWashingView>("DishWashing", canvas);
        view.cnvDishWashing = Make("cnvDishWashing", canvas);
        Transform cnv = view.cnvDishWashing.transform;
        view.btnDispenserTip = Make<Button>("btnDispenserTip", cnv);
        view.objWater = Make("objWater", cnv);
        for (int i = 0; i < 4; i++)
        {
            Make("water" + i, view.objWater.transform, false);
        }
        // The foam starts clear: the fairy comes only while it is not yet full.
        view.imgBasinFoam = Make<Image>("imgBasinFoam", cnv);
        view.imgBasinFoam.color = new Color(1f, 1f, 1f, 0f);
        Make<Image>("foam", view.imgBasinFoam.transform).color = new Color(1f, 1f, 1f, 0f);
        view.btnBasin = Make<Button>("btnBasin", cnv);
        view.btnFairy = Make<Button>("btnFairy", cnv, false);
        view.objFairyStates = Make("objFairyStates", view.btnFairy.transform);
        for (int i = 0; i < 3; i++)
        {
            Make("fairy" + i, view.objFairyStates.transform, false);
        }
        view.bubbles = Bubbles(view.transform);

        view.btnPlate = Make<Button>("btnPlate", cnv, false);
        Make<Image>("imgDirt", view.btnPlate.transform);
        Make<Image>("imgFoam", view.btnPlate.transform);
        Make<Image>("imgWater", view.btnPlate.transform);
        Transform plates = Make("Plates", view.btnPlate.transform).transform;
        view.btnSponge = Make<Button>("btnSponge", cnv, false);
        view.btnCleanPlate = Make<Button>("btnCleanPlate", cnv, false);
        foreach (string plate in new[] { "Plate1", "Plate2" })
        {
            Make(plate, plates);
            Make(plate, view.btnCleanPlate.transform, false);
        }
        view.objSparkling = Sparkling(cnv);
        view.rtHand = Hand(cnv);
        Help(cnv, view.SwitchTip);
    }

    /// <summary>
    /// Three dishes, shown one at a time, and a cupboard slot of each one's name, holding the placed
    /// dish's look. The slots stand apart from where the dishes come in, as a dish dropped on a
    /// wrong one goes back from there.
    /// </summary>
    static void Placing(Transform canvas)
    {
        DishPlacingView view = Make<DishPlacingView>("DishPlacing", canvas);
        view.cnvDishPlacing = Make("cnvDishPlacing", canvas);
        Transform cnv = view.cnvDishPlacing.transform;
        view.objDishes = Make("objDishes", cnv);
        view.objCupboard = Make("objCupboard", cnv);
        string[] dishes = { "Plate", "Cup", "Pot" };
        for (int i = 0; i < dishes.Length; i++)
        {
            Make<Button>(dishes[i], view.objDishes.transform, false);
            Button slot = Make<Button>(dishes[i], view.objCupboard.transform);
            slot.GetComponent<RectTransform>().anchoredPosition = new Vector2(300f * i - 300f, 400f);
            Make<Image>("placed", slot.transform, false);
        }
        view.objSparkling = Sparkling(cnv);
        view.rtHand = Hand(cnv);
        Help(cnv, view.SwitchTip);
    }

    /// <summary>
    /// The robot's parts in their tray slots and their outlines of the same names, its heart, and
    /// two ports, each reached by a wire of its name from the left and one from the right.
    /// </summary>
    static void Robot(Transform canvas)
    {
        RobotFixingView view = Make<RobotFixingView>("RobotFixing", canvas);
        view.cnvRobotFixing = Make("cnvRobotFixing", canvas);
        Transform cnv = view.cnvRobotFixing.transform;
        view.pnlRobot = Make("pnlRobot", cnv);
        view.pnlWires = Make("pnlWires", cnv, false);
        Transform robot = view.pnlRobot.transform;
        // The robot and its shadow start clear: they fade in as it is built.
        view.spineRobot = Make<SkeletonGraphic>("spineRobot", robot);
        view.spineRobot.color = new Color(1f, 1f, 1f, 0f);
        view.imgRobotShadow = Make<Image>("imgRobotShadow", robot);
        view.imgRobotShadow.color = new Color(1f, 1f, 1f, 0f);
        view.objRobotShapes = Make("objRobotShapes", robot);
        view.objRobotParts = Make("objRobotParts", robot);
        foreach (string part in new[] { "Body", "Head", "Arm" })
        {
            Make<Image>("filled", Make<Button>(part, view.objRobotShapes.transform).transform, false);
            Make<Button>(part, Make<Image>("tray" + part, view.objRobotParts.transform).transform);
        }
        view.btnRobotHeart = Make<Button>("btnRobotHeart", robot);

        view.objPorts = Make("objPorts", view.pnlWires.transform);
        view.objWires = Make("objWires", view.pnlWires.transform);
        foreach (string port in new[] { "Blue", "Red" })
        {
            Make<Image>("ring", Make("plug", Make<Button>(port, view.objPorts.transform).transform).transform, false);
            Wire(port, "Left", -500f, view.objWires.transform);
            Wire(port, "Right", 500f, view.objWires.transform);
        }
        view.objBubbles = Make("objBubbles", cnv);
        view.bubbles = Bubbles(view.transform);
        view.rtHand = Hand(cnv);
        Help(cnv, view.SwitchTip);
    }

    /// <summary>
    /// A wire named after its port, on one side of it, showing its loose end until it is plugged in.
    /// </summary>
    static void Wire(string port, string side, float x, Transform wires)
    {
        Button wire = Make<Button>(port, wires);
        wire.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0f);
        Make<Image>(port + side, wire.transform);
        Make<Image>(port + side + "On", wire.transform, false);
    }

    /// <summary>
    /// Two bubble templates under an inactive parent, each with its pop look hidden.
    /// </summary>
    static Button[] Bubbles(Transform parent)
    {
        Transform templates = Make("bubbles", parent, false).transform;
        var bubbles = new Button[2];
        for (int i = 0; i < bubbles.Length; i++)
        {
            bubbles[i] = Make<Button>("bubble" + i, templates);
            Make<Image>("pop", bubbles[i].transform, false);
        }
        return bubbles;
    }

    static GameObject Sparkling(Transform cnv)
    {
        GameObject sparkling = Make("objSparkling", cnv, false);
        for (int i = 0; i < 3; i++)
        {
            Make<Image>("sparkle" + i, sparkling.transform);
        }
        return sparkling;
    }

    static RectTransform Hand(Transform cnv)
    {
        return Make<Image>("rtHand", cnv, false).GetComponent<RectTransform>();
    }

    /// <summary>
    /// The help button, which shows or hides its view's hint.
    /// </summary>
    static void Help(Transform cnv, UnityAction switchTip)
    {
        Make<Button>("btnHelp", cnv).onClick.AddListener(switchTip);
    }
}
