/*
 * Lets the player pick up, move and drop the items of a cookie-making screen, and paint glaze onto
 * cookies, driven by pointer callbacks that pass the touched object's instance ID. OnBeginDrag
 * matches that ID against the known items and prepares the match: it enlarges it with a DOTween
 * scale, turns on its 2D collider, stops it catching UI raycasts, brings it to the front and
 * records startPos and currentGameObject. OnDrag then moves the prepared object to the pointer
 * each frame, or stamps a tinted brush dab when a glaze surface is dragged. OnEndDrag clears the
 * shared dragging flag and passes the ID to DragEndCoroutine. Several OnDrag branches move an item
 * only when currentGameObject names it, so a drag has effect only after OnBeginDrag has prepared
 * that item.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class CookingGameView : MonoBehaviour
{
    #region drag functions

    /// <summary>
    /// Called when a drag starts on an object. The named items are tested in one else-if chain, so
    /// at most one of them is handled. The collection loops and the cookie checks after the chain
    /// run every time, whether or not the chain matched. An item that matches no test is left
    /// untouched, and so is one whose test is blocked by animating or pinAnimating.
    /// </summary>
    void OnBeginDrag(int instanceID)
    {
        HideTips();

        // Set before any item check. This means the dragging test on decorated cookies further
        // down always passes within this call.
        dragging = true;
        // While animating is true this test fails. The chain then goes on to compare the ID with
        // the other items, and none of them matches flour's ID.
        if (instanceID == flour.GetInstanceID() && !animating)
        {
            tipArrow.SetActive(true);
            // Grows the held flour to 1.6 on x and y over 0.5 seconds. The tween is started here
            // and nothing in this method stops it.
            flour.transform.DOScale(new Vector3(1.6f, 1.6f, 1), 0.5f);
            // The collider is switched on when the item is picked up, so it takes part in 2D
            // physics contacts while it is carried.
            flour.GetComponent<BoxCollider2D>().enabled = true;
            startPos = flour.transform.position;
            // With raycastTarget off, the carried image no longer blocks UI raycasts. Pointer
            // events can then reach the graphics beneath it.
            flour.GetComponent<Image>().raycastTarget = false;
            // The last sibling is drawn last under its parent, so the carried item renders above
            // the other items.
            flour.transform.SetAsLastSibling();
            currentGameObject = flour;
            // Each item hides its own entry in shadows: flour uses 0, egg 1, kettle 2 and pin 5.
            shadows[0].SetActive(false);
          
            
        }

        else if (instanceID == sugar.GetInstanceID() && !animating)
        {
            tipArrow.SetActive(true);
            // The drag starts on sugar, but sugarCube is the object that gets the collider, the
            // start position, activation and front ordering. sugarCube is also the object OnDrag
            // moves.
            sugarCube.GetComponent<BoxCollider2D>().enabled = true;
            startPos = sugarCube.transform.position;
            sugar.GetComponent<Image>().raycastTarget = false;
            sugarCube.gameObject.SetActive(true);
            // Stores sugar and not sugarCube, because OnDrag compares currentGameObject with sugar
            // before it moves the cube.
            currentGameObject = sugar;
            sugarCube.transform.SetAsLastSibling();
        }

        else if (instanceID == egg.GetInstanceID() && !animating)
        {
            tipArrow.SetActive(true);
            // The egg grows only to 1.1 and uses a capsule collider, where flour and kettle grow
            // to 1.6 and use box colliders.
            egg.transform.DOScale(new Vector3(1.1f, 1.1f, 1), 0.5f);
            egg.GetComponent<CapsuleCollider2D>().enabled = true;
            startPos = egg.transform.position;
            egg.GetComponent<Image>().raycastTarget = false;
            egg.transform.SetAsLastSibling();
            currentGameObject = egg;
            shadows[1].SetActive(false);

        } else if (instanceID == kettle.GetInstanceID() && !animating)
        {
            tipArrow.SetActive(true);
            kettle.transform.DOScale(new Vector3(1.6f, 1.6f, 1), 0.5f);
            kettle.GetComponent<BoxCollider2D>().enabled = true;
            startPos = kettle.transform.position;
            kettle.GetComponent<Image>().raycastTarget = false;
            kettle.transform.SetAsLastSibling();
            currentGameObject = kettle;
            shadows[2].SetActive(false);
        }

        else if (instanceID == whisk.GetInstanceID() && !animating)
        {
            // The whisk branch does not change currentGameObject. Its OnDrag branch checks only
            // the ID and animating, so the whisk still follows the pointer.
            tipArrow.SetActive(true);
            whisk.transform.DOScale(new Vector3(1.5f, 1.5f, 1), 0.5f);
            whisk.GetComponent<PolygonCollider2D>().enabled = true;
            startPos = whisk.transform.position;
            whisk.GetComponent<Image>().raycastTarget = false;
            whisk.transform.SetAsLastSibling();
        }
        
        else if (instanceID == dough.GetInstanceID() && !animating)
        {
            tipArrow.SetActive(true);
            // The dough is not scaled. It uses a circle collider and, like the whisk, leaves
            // currentGameObject as it was.
            dough.GetComponent<CircleCollider2D>().enabled = true;
            dough.GetComponent<Image>().raycastTarget = false;
            startPos = dough.transform.position;
            dough.transform.SetAsLastSibling();
        }

        else if (instanceID == pin.GetInstanceID() && !pinAnimating)
        {
            tipArrow.SetActive(true);
            pin.transform.DOScale(new Vector3(1.6f, 1.6f, 1), 0.5f);
            pin.GetComponent<BoxCollider2D>().enabled = true;
            pin.GetComponent<Image>().raycastTarget = false;
            startPos = pin.transform.position;
            shadows[5].SetActive(false);
            
        }

        // Each cutter in shapeObjects is compared by ID. A match is scaled to 1.6, gets its box
        // collider and becomes currentGameObject, which is the condition OnDrag checks before
        // moving a cutter.
        foreach (var cutter in shapeObjects)
        {
            if (instanceID == cutter.GetInstanceID() && !animating)
            {
                tipArrow.SetActive(true);
                cutter.transform.DOScale(new Vector3(1.6f, 1.6f, 1), 0.5f);
                cutter.GetComponent<BoxCollider2D>().enabled = true;
                cutter.GetComponent<Image>().raycastTarget = false;
                currentGameObject = cutter;
                startPos = cutter.transform.position;
                

            }
        }

        // The five shape collections (heart, fir, bell, squirrel, fish) share the same handling. A
        // matched shape shrinks to 0.6 on all axes over 0.3 seconds, stops catching raycasts,
        // records startPos and moves to the front. It does not set currentGameObject or enable a
        // collider.
        foreach (var shape in heartShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                tipArrow.SetActive(true);
                shape.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.3f);
                shape.GetComponent<Image>().raycastTarget = false;
                startPos = shape.transform.position;
                shape.transform.SetAsLastSibling();
            }
        }
        
        foreach (var shape in firShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                tipArrow.SetActive(true);
                shape.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.3f);
                shape.GetComponent<Image>().raycastTarget = false;
                startPos = shape.transform.position;
                shape.transform.SetAsLastSibling();
            }
        }

        foreach (var shape in bellShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                tipArrow.SetActive(true);
                shape.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.3f);
                shape.GetComponent<Image>().raycastTarget = false;
                startPos = shape.transform.position;
                shape.transform.SetAsLastSibling();
            }
        }

        foreach (var shape in squirrelShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                tipArrow.SetActive(true);
                shape.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.3f);
                shape.GetComponent<Image>().raycastTarget = false;
                startPos = shape.transform.position;
                shape.transform.SetAsLastSibling();
            }
        }

        foreach (var shape in fishShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                tipArrow.SetActive(true);
                shape.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.3f);
                shape.GetComponent<Image>().raycastTarget = false;
                startPos = shape.transform.position;
                shape.transform.SetAsLastSibling();
            }
        }

        // The baking button itself never moves. Touching it brings up the first cooked object of
        // the chosen shape, and that object is what gets dragged.
        if (instanceID == cookieTouch.GetInstanceID() && !animating)
        {
            // selectedShape chooses the cooked shape type: 0 heart, 1 fir, 2 bell, 3 squirrel, 4 fish. Any
            // other value does nothing and leaves currentGameObject unchanged, so OnDrag will not
            // move anything for this touch.
            if (selectedShape == 0)
            {
                tipArrow.SetActive(true);
                // cookiesPlaced picks which readyCookies entry is hidden as the cooked cookie appears: 6 hides
                // entry 0, 8 hides entry 1 and 9 hides entry 2. Any other value hides none.
                if (cookiesPlaced == 6)
                {
                    // For example, with selectedShape 0 and cookiesPlaced 8, the next branch shows
                    // cookedHeartShapes[0], hides readyCookies[1], records the cooked heart's
                    // position and sets currentGameObject to cookieTouch.
                    cookedHeartShapes[0].SetActive(true);
                    readyCookies[0].SetActive(false);
                    // startPos comes from the cooked shape and not from the button, because the
                    // shape is the object that moves.
                    startPos = cookedHeartShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                } else if (cookiesPlaced == 8)
                {
                    cookedHeartShapes[0].SetActive(true);
                    readyCookies[1].SetActive(false);
                    startPos = cookedHeartShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }

                else if (cookiesPlaced == 9)
                {
                    cookedHeartShapes[0].SetActive(true);
                    readyCookies[2].SetActive(false);
                    startPos = cookedHeartShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
                else
                {
                    // When cookiesPlaced is not 6, 8 or 9, the cooked heart is still shown, but no
                    // readyCookies entry is hidden.
                    cookedHeartShapes[0].SetActive(true);
                    startPos = cookedHeartShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
                
            }
            else if (selectedShape == 1)
            {
                tipArrow.SetActive(true);
                if (cookiesPlaced == 6)
                {
                    // Same scheme as the heart branch, using the fir cooked shape.
                    cookedFirShapes[0].SetActive(true);
                    readyCookies[0].SetActive(false);
                    startPos = cookedFirShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                } else if (cookiesPlaced == 8)
                {
                    cookedFirShapes[0].SetActive(true);
                    readyCookies[1].SetActive(false);
                    startPos = cookedFirShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }

                else if (cookiesPlaced == 9)
                {
                    cookedFirShapes[0].SetActive(true);
                    readyCookies[2].SetActive(false);
                    startPos = cookedFirShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
                else
                {
                    cookedFirShapes[0].SetActive(true);
                    startPos = cookedFirShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
            }
            else if (selectedShape == 2)
            {
                tipArrow.SetActive(true);
                if (cookiesPlaced == 6)
                {
                    // Same scheme for bells. For example, cookiesPlaced 9 hides readyCookies[2] as
                    // cookedBellShapes[0] appears.
                    cookedBellShapes[0].SetActive(true);
                    readyCookies[0].SetActive(false);
                    startPos = cookedBellShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                } else if (cookiesPlaced == 8)
                {
                    cookedBellShapes[0].SetActive(true);
                    readyCookies[1].SetActive(false);
                    startPos = cookedBellShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }

                else if (cookiesPlaced == 9)
                {
                    cookedBellShapes[0].SetActive(true);
                    readyCookies[2].SetActive(false);
                    startPos = cookedBellShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
                else
                {
                    cookedBellShapes[0].SetActive(true);
                    startPos = cookedBellShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
            }
            else if (selectedShape == 3)
            {
                tipArrow.SetActive(true);
                if (cookiesPlaced == 6)
                {
                    // Same scheme for the squirrel cooked shape.
                    cookedSquirrelShapes[0].SetActive(true);
                    readyCookies[0].SetActive(false);
                    startPos = cookedSquirrelShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                } else if (cookiesPlaced == 8)
                {
                    cookedSquirrelShapes[0].SetActive(true);
                    readyCookies[1].SetActive(false);
                    startPos = cookedSquirrelShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }

                else if (cookiesPlaced == 9)
                {
                    cookedSquirrelShapes[0].SetActive(true);
                    readyCookies[2].SetActive(false);
                    startPos = cookedSquirrelShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
                else
                {
                    cookedSquirrelShapes[0].SetActive(true);
                    startPos = cookedSquirrelShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
            }
            else if (selectedShape == 4)
            {
                tipArrow.SetActive(true);
                if (cookiesPlaced == 6)
                {
                    // Same scheme for the fish cooked shape. Each of the five branches turns on
                    // the tip arrow before it picks the readyCookies entry.
                    cookedFishShapes[0].SetActive(true);
                    readyCookies[0].SetActive(false);
                    startPos = cookedFishShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                } else if (cookiesPlaced == 8)
                {
                    cookedFishShapes[0].SetActive(true);
                    readyCookies[1].SetActive(false);
                    startPos = cookedFishShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }

                else if (cookiesPlaced == 9)
                {
                    cookedFishShapes[0].SetActive(true);
                    readyCookies[2].SetActive(false);
                    startPos = cookedFishShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
                else
                {
                    cookedFishShapes[0].SetActive(true);
                    startPos = cookedFishShapes[0].transform.position;
                    currentGameObject = cookieTouch;
                }
            }

        }
        
        // Decorated cookies are not scaled and get no collider. Selecting one sets
        // currentGameObject and startPos, stops it catching raycasts and brings it to the front.
        foreach (var cookie in decoratedCookies)
        {
            if (instanceID == cookie.GetInstanceID() && !animating && dragging)
            {
                currentGameObject = cookie;
                startPos = cookie.transform.position;
                cookie.GetComponent<Image>().raycastTarget = false;
                cookie.transform.SetAsLastSibling();

            }
        }
    }

    /// <summary>
    /// Called for each pointer movement during a drag. The held object is placed at the pointer
    /// position shifted 50 pixels left and 75 up, so it sits above and beside the finger rather
    /// than under it. For example, a pointer at (400, 300) becomes screen point (350, 375) before
    /// it is converted.
    /// </summary>
    void OnDrag(int instanceID)
    {
        HideTips();

        // The currentGameObject test means the flour moves only when OnBeginDrag picked it up in
        // this drag. If animating was true at the start, the flour stays put.
        if (instanceID == flour.GetInstanceID() && !animating && currentGameObject == flour)
        {
            Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            // z sets the distance in front of the main camera at which ScreenToWorldPoint places
            // the point. The same value, 9, is used for every dragged item and every brush dab.
            mousePos1.z = 9;
            flour.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);

           
        }

        else if (instanceID == sugar.GetInstanceID() && !animating && currentGameObject == sugar)
        {
            Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            mousePos1.z = 9;
            // The cube follows the pointer, while the sugar object that received the drag stays
            // where it is.
            sugarCube.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
        }

        else if (instanceID == egg.GetInstanceID() && !animating && currentGameObject == egg)
        {
            Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            mousePos1.z = 9;
            egg.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
        }

        else if (instanceID == kettle.GetInstanceID() && !animating && currentGameObject == kettle)
        {
            Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            mousePos1.z = 9;
            kettle.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
        }

        else if (instanceID == whisk.GetInstanceID() && !animating)
        {
            Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            mousePos1.z = 9;
            whisk.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
           
        }

        else if (instanceID == dough.GetInstanceID() && !animating)
        {
            Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            mousePos1.z = 9;
            dough.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
           
        }

        else if (instanceID == pin.GetInstanceID() && !pinAnimating)
        {
            Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
            mousePos1.z = 9;
            pin.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
           
        }

        // A cutter moves only when it is currentGameObject, which OnBeginDrag sets for cutters.
        foreach (var cutter in shapeObjects)
        {
            if (instanceID == cutter.GetInstanceID() && !animating && currentGameObject == cutter)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
                mousePos1.z = 9;
                cutter.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
              
                
            }
        }
        // A shape in these collections moves whenever its ID matches and animating is false. No
        // currentGameObject check applies.
        foreach (var shape in heartShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
                mousePos1.z = 9;
                shape.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
              
            }
        }
        foreach (var shape in firShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
                mousePos1.z = 9;
                shape.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
              
            }
        }

        foreach (var shape in bellShapes) 
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
                mousePos1.z = 9;
                shape.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
              
            }
        }
        foreach (var shape in squirrelShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
                mousePos1.z = 9;
                shape.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
              
            }
        }
        foreach (var shape in fishShapes)
        {
            if (instanceID == shape.GetInstanceID() && !animating)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75, Input.mousePosition.z);
                mousePos1.z = 9;
                shape.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
               
            }
        }

        // Requires the cookie button to have been stored by OnBeginDrag. If selectedShape matched
        // no branch there, currentGameObject was never set to cookieTouch and this test fails.
        if (instanceID == cookieTouch.GetInstanceID() && !animating && currentGameObject == cookieTouch)
        {
            // The touched button stays in place. The first cooked object of the shape chosen by selectedShape
            // follows the pointer instead.
            if (selectedShape == 0)
            {
                // Moves the same cooked object that OnBeginDrag made visible for this
                // selectedShape value, using the usual pointer offset.
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                    Input.mousePosition.z);
                mousePos1.z = 9;
                cookedHeartShapes[0].transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
                
            }
            else if (selectedShape == 1)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                    Input.mousePosition.z);
                mousePos1.z = 9;
                cookedFirShapes[0].transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
              

            }
            else if (selectedShape == 2)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                    Input.mousePosition.z);
                mousePos1.z = 9;
                cookedBellShapes[0].transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
                
            }
            else if (selectedShape == 3)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                    Input.mousePosition.z);
                mousePos1.z = 9;
                cookedSquirrelShapes[0].transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
               
            }
            else if (selectedShape == 4)
            {
                Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                    Input.mousePosition.z);
                mousePos1.z = 9;
                cookedFishShapes[0].transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
             
            }
        }

        // A decorated cookie moves only when it is the current object and dragging is still true,
        // meaning OnEndDrag has not yet run.
        foreach (var cookie in decoratedCookies)
        {
            if (instanceID == cookie.GetInstanceID() && !animating && currentGameObject == cookie && dragging)
            {
                    Vector3 mousePos1 = new Vector3(Input.mousePosition.x - 50, Input.mousePosition.y + 75,
                        Input.mousePosition.z);
                    mousePos1.z = 9;
                    cookie.transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
            }
        }
        
        // Glaze surfaces are painted, not moved. Nothing happens unless brushSelected is true.
        if (instanceID == heartGlaze.GetInstanceID())
        {
            if (brushSelected)
            {
                // No offset is applied here, so each dab lands exactly under the pointer.
                Vector3 mousePos1 = Input.mousePosition;
                mousePos1.z = 9;
                // Each drag update creates a new copy of brush under the surface's first child.
                // Dabs therefore build up into strokes, and this method removes none of them. The
                // surface must have at least one child for GetChild(0) to succeed.
                GameObject dab = Instantiate(brush, heartGlaze.transform.GetChild(0));
                
                dab. transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
                // Each dab takes the colour in previewColor at the moment it is placed. Changing
                // that colour affects only dabs created afterwards.
                dab.GetComponent<Image>().color = previewColor;

            }
            
        } else if (instanceID == butterflyGlaze.GetInstanceID())
        {
            if (brushSelected)
            {
                Vector3 mousePos1 = Input.mousePosition;
                mousePos1.z = 9;
                // Same painting steps for the butterfly surface. Dabs go under its first child.
                GameObject dab = Instantiate(brush, butterflyGlaze.transform.GetChild(0));
                
                dab. transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
                dab.GetComponent<Image>().color = previewColor;


            }
            
        }else if (instanceID == bellGlaze.GetInstanceID())
        {
            if (brushSelected)
            {
                Vector3 mousePos1 = Input.mousePosition;
                mousePos1.z = 9;
                // Same painting steps for the bell surface.
                GameObject dab = Instantiate(brush, bellGlaze.transform.GetChild(0));
                
                dab. transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
                dab.GetComponent<Image>().color = previewColor;

            }
            
        }else if (instanceID == duckGlaze.GetInstanceID())
        {
            if (brushSelected)
            {
                Vector3 mousePos1 = Input.mousePosition;
                mousePos1.z = 9;
                // Same painting steps for the duck surface.
                GameObject dab = Instantiate(brush, duckGlaze.transform.GetChild(0));
                
                dab. transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
                dab.GetComponent<Image>().color = previewColor;

            }
            
        }else if (instanceID == fishGlaze.GetInstanceID())
        {
            if (brushSelected)
            {
                Vector3 mousePos1 = Input.mousePosition;
                mousePos1.z = 9;
                // Same painting steps for the fish surface. There is no branch for other IDs, so
                // dragging anything else does no painting.
                GameObject dab = Instantiate(brush, fishGlaze.transform.GetChild(0));
                
                dab. transform.position = Camera.main.ScreenToWorldPoint(mousePos1);
                dab.GetComponent<Image>().color = previewColor;

            }
            
        }
    }

    /// <summary>
    /// Called when the drag is released. The shared flags are reset here, and the handling of the
    /// drop is passed to DragEndCoroutine with the same instance ID.
    /// </summary>
    void OnEndDrag(int instanceID)
    {
        HideTips();
        tipArrow.SetActive(false);
        // Cleared before the coroutine starts, so any OnDrag call that arrives later no longer
        // moves a decorated cookie. currentGameObject and startPos are not changed here.
        dragging = false;
        // StartCoroutine runs DragEndCoroutine until its first yield before this method returns.
        // Any remaining steps run on later frames.
        StartCoroutine(DragEndCoroutine(instanceID));
        

    }

    #endregion

    
}
