using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Builds the "GuestMeeting" scene: Marie's greeting, dressing, the chairs, the tablecloth, the
/// dishes, plates (with their editor), spoons and cups, the sparkles, the colouring book with its
/// frames, the level's lock screen and the decorations' store. Each option panel starts hidden
/// until the stage that shows it, and each editor opens on its colour list.
/// </summary>
public static class GuestMeetingScene
{
    public static void Build()
    {
        Transform canvas = new GameObject("Canvas").transform;
        GuestMeetingGameView view = Make<GuestMeetingGameView>("GuestMeeting", canvas);
        Make<GuestMeetingGameController>("GuestMeetingController", canvas).viewMain = view;
        Make<GuestMeetingGameManager>("GuestMeetingManager", canvas);
        GuestMeetingColoringView book = Make<GuestMeetingColoringView>("Colorbook", canvas);
        DressingView dressing = Make<DressingView>("Dressing", canvas);

        // Everything Marie blocks while she speaks; the Done, Help and hint hand are shared by
        // both views.
        GameObject game = Make("pnlGame", canvas);
        Transform g = game.transform;
        view.btnHome = Make<Button>("btnHome", g);
        view.btnHelp = book.btnHelp = Make<Button>("btnHelp", g, false);
        view.btnDone = book.btnDone = Make<Button>("btnDone", g, false);
        view.rtHand = book.rtHand = Make<Image>("rtHand", g, false).GetComponent<RectTransform>();
        dressing.pnlDressing = Make("pnlDressing", g, false);

        // The table and the four chairs; the second and fourth chair sit on a shadow that moves
        // with them. Each chair's first child is its hint ghost.
        view.pnlServing = Make("pnlServing", g, false);
        Transform serving = view.pnlServing.transform;
        Transform table = Make("objTable", serving, false).transform;
        view.btnTable = Make<Button>("btnTable", table);
        view.btnTableBounds = Make<Button>("btnTableBounds", serving);
        view.chairs = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            bool shadow = i % 2 == 1;
            Transform parent = shadow ? Make("ChairShadow" + (i + 1), serving, false).transform : serving;
            view.chairs[i] = Make<Button>("btnChair" + (i + 1), parent, shadow);
            Make<Image>("imgGhost", view.chairs[i].transform, false);
        }

        // The tablecloths: child 0 of the table is the plain cloth, then one per cloth button.
        view.btnSpreadTablecloth = Make<Button>("btnSpreadTablecloth", serving, false);
        Make<Image>("Tablecloth0", view.btnTable.transform, false);
        view.pnlTableclothOptions = Make("pnlTableclothOptions", g, false);
        view.btnDeleteTablecloth = Make<Button>("btnDeleteTablecloth", view.pnlTableclothOptions.transform, false);
        view.objTableclothOptions = Make("objTableclothOptions", view.pnlTableclothOptions.transform);
        view.objTableclothScroll = Make("objTableclothScroll", view.objTableclothOptions.transform);
        view.btnUpTablecloth = Make<Button>("btnUpTablecloth", view.objTableclothOptions.transform);
        view.btnDownTablecloth = Make<Button>("btnDownTablecloth", view.objTableclothOptions.transform);
        for (int i = 1; i <= 3; i++)
        {
            Make<Button>("Tablecloth" + i, view.objTableclothScroll.transform);
            Make<Image>("Tablecloth" + i, view.btnTable.transform, false);
        }

        // The main dishes: the samovar's tray slot is shown with the panel, the others in turn.
        view.pnlMainDishes = Make("pnlMainDishes", serving, false);
        Transform dishes = view.pnlMainDishes.transform;
        view.btnServingBounds = Make<Button>("btnServingBounds", dishes);
        view.btnSamovar = Make<Button>("btnSamovar", Make<Image>("SamovarSlot", dishes).transform);
        view.btnPie = Make<Button>("btnPie", Make<Image>("PieSlot", dishes, false).transform);
        view.btnBagels = Make<Button>("btnBagels", Make<Image>("BagelsSlot", dishes, false).transform);
        view.btnSugar = Make<Button>("btnSugar", Make<Image>("SugarSlot", dishes, false).transform);

        // Plates, spoons and cups go to the same four places at the table.
        view.btnPlateBound1 = Make<Button>("btnPlateBound1", serving);
        view.btnPlateBound2 = Make<Button>("btnPlateBound2", serving);
        view.btnPlateBound3 = Make<Button>("btnPlateBound3", serving);
        view.btnPlateBound4 = Make<Button>("btnPlateBound4", serving);
        view.pnlPlates = Panel("pnlPlates", serving);
        view.plates = new Button[4];
        view.pnlSpoons = Panel("pnlSpoons", serving);
        view.spoons = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            view.plates[i] = Make<Button>("btnPlate" + (i + 1), view.pnlPlates.transform, i == 0);
            Make<Image>("imgPlate", view.plates[i].transform);
            Make<Image>("Overlay", view.plates[i].transform);
            view.spoons[i] = Make<Button>("btnSpoon" + (i + 1), view.pnlSpoons.transform, i == 0);
        }
        view.pnlCups = Panel("pnlCups", serving);
        view.objCupsOptions = Make("objCupsOptions", g, false);
        Transform cups = Make("objCupsRow", view.objCupsOptions.transform).transform;
        for (int i = 1; i <= 4; i++)
        {
            Make<Button>("Cup" + i, cups);
        }
        // The row also offers an ad cup and a locked cup, more cups than the four places.
        Make("imgAd", Make<Button>("Cup5", cups).transform);
        Make("imgLock", Make<Button>("Cup6", cups).transform);
        view.objSparkling = Make("objSparkling", serving);
        for (int i = 1; i <= 3; i++)
        {
            Make<Image>("imgSparkle" + i, view.objSparkling.transform);
        }

        // The plate editor: the big plate with its brush, sticker and pattern layers, the tabs,
        // and the four lists, whose first child scrolls. Colour and brush buttons name their
        // colour in their first child.
        view.pnlPlateOptions = Make("pnlPlateOptions", g, false);
        Transform editor = view.pnlPlateOptions.transform;
        view.btnPlate = Make<Button>("btnPlate", editor);
        Make("MaskBrush", view.btnPlate.transform, false);
        Make("MaskSticker", view.btnPlate.transform, false);
        Transform patterns = Make("MaskPattern", view.btnPlate.transform, false).transform;
        view.btnDeletePlateDesign = Make<Button>("btnDeletePlateDesign", editor, false);
        view.objPlateOptions = Make("objPlateOptions", editor, false);
        view.btnBrush = Make<Button>("btnBrush", view.objPlateOptions.transform);
        view.btnColor = Make<Button>("btnColor", view.objPlateOptions.transform);
        view.btnSticker = Make<Button>("btnSticker", view.objPlateOptions.transform);
        view.btnPattern = Make<Button>("btnPattern", view.objPlateOptions.transform);
        view.objPlateSubOptions = Make("objPlateSubOptions", editor);
        Transform lists = view.objPlateSubOptions.transform;
        view.objScrollColor = List("objScrollColor", lists, true, "PlateColor", 2, "E53935", "1E88E5");
        view.objScrollBrush = List("objScrollBrush", lists, false, "PlateBrush", 1, "43A047");
        view.objScrollSticker = List("objScrollSticker", lists, false, "PlateSticker", 2);
        view.objScrollPattern = List("objScrollPattern", lists, false, "PlatePattern", 2);
        view.btnUpPlateOptions = Make<Button>("btnUpPlateOptions", lists);
        view.btnDownPlateOptions = Make<Button>("btnDownPlateOptions", lists);
        foreach (Transform pattern in view.objScrollPattern.transform.GetChild(0))
        {
            Make<Image>(pattern.name, patterns, false);
        }

        // The colouring book: its pieces (readable sprites), its layers, its tabs and lists, the
        // frame with one child per frame button, and the frame options with the frame list, hidden
        // until the frame is shown: Done ends the colouring only once they are.
        book.pnlColorbook = Make<Image>("pnlColorbook", g, false).gameObject;
        Transform colorbook = book.pnlColorbook.transform;
        book.btnColorbook = Make<Button>("btnColorbook", colorbook, false);
        Transform pieces = Make("Pieces", book.btnColorbook.transform).transform;
        for (int i = 1; i <= 3; i++)
        {
            Make<Image>("imgPiece" + i, pieces).sprite = new Sprite();
        }
        Make("MaskBrush", book.btnColorbook.transform, false);
        Make("MaskSticker", book.btnColorbook.transform, false);
        book.objColorbookOptions = Make("objColorbookOptions", colorbook, false);
        book.btnColor = Make<Button>("btnBookColor", Make<Image>("ColorTab", book.objColorbookOptions.transform).transform);
        book.btnBrush = Make<Button>("btnBookBrush", Make<Image>("BrushTab", book.objColorbookOptions.transform).transform);
        book.btnSticker = Make<Button>("btnBookSticker", Make<Image>("StickerTab", book.objColorbookOptions.transform).transform);
        book.objColorbookSubOptions = Make("objColorbookSubOptions", colorbook);
        Transform bookLists = book.objColorbookSubOptions.transform;
        book.objScrollColor = List("objScrollColor", bookLists, true, "BookColor", 2, "FDD835", "8E24AA");
        book.objScrollBrush = List("objScrollBrush", bookLists, false, "BookBrush", 1, "FB8C00");
        book.objScrollSticker = List("objScrollSticker", bookLists, false, "BookSticker", 1);
        book.btnUp = Make<Button>("btnUp", bookLists);
        book.btnDown = Make<Button>("btnDown", bookLists);
        book.btnDelete = Make<Button>("btnDelete", colorbook, false);
        book.btnSave = Make<Button>("btnSave", colorbook, false);
        book.objFrame = Make("objFrame", colorbook, false);
        Make("Sheet", book.objFrame.transform);
        book.objFrameOptions = Make("objFrameOptions", colorbook, false);
        book.objScrollFrame = List("objScrollFrame", book.objFrameOptions.transform, true, "Frame", 2);
        book.btnUpFrame = Make<Button>("btnUpFrame", book.objFrameOptions.transform);
        book.btnDownFrame = Make<Button>("btnDownFrame", book.objFrameOptions.transform);
        foreach (Transform frame in book.objScrollFrame.transform.GetChild(0))
        {
            Make(frame.name, book.objFrame.transform, false);
        }

        GameObject marie = Make("Marie", canvas);
        view.objMarie = marie;
        Speaker(canvas, marie, game);
        LockScreen(canvas, StoreProduct.GuestMeetingPack);
        Decorations(canvas);
    }

    /// <summary>
    /// A stage's panel with its four places to fill, Shapes/imgShape1..4.
    /// </summary>
    static GameObject Panel(string name, Transform parent)
    {
        GameObject panel = Make(name, parent, false);
        Transform shapes = Make("Shapes", panel.transform).transform;
        for (int i = 1; i <= 4; i++)
        {
            Make<Image>("imgShape" + i, shapes);
        }
        return panel;
    }

    /// <summary>
    /// A list, open or not, of count buttons named prefix1, prefix2, ... in its scrolling first
    /// child; a button given a colour names it in its first child.
    /// </summary>
    static GameObject List(string name, Transform parent, bool open, string prefix, int count, params string[] colours)
    {
        GameObject list = Make(name, parent, open);
        Transform content = Make<Image>("content", list.transform).transform;
        for (int i = 0; i < count; i++)
        {
            Button button = Make<Button>(prefix + (i + 1), content);
            if (i < colours.Length) Make(colours[i], button.transform);
        }
        return list;
    }
}
