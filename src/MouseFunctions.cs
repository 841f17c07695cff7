/*
 * Turns mouse input into camera movement and editing actions once per frame, according to Globals'
 * build phase and selected tool. In every phase the hand tool zooms by scroll and pans by left
 * drag, unless Globals.mapDiff is set. The other tools raycast from the cursor against
 * clickableLayer and pass the click or scroll to the ClickOn component on the hit collider. Start
 * centres the camera and derives the zoom limit from WorldGenerator's map sizes, so those must
 * hold the map's values by then.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseFunctions : MonoBehaviour
{
    /// <summary>
    /// Only colliders on these layers are hit by the tool raycasts, and every hit collider is
    /// expected to carry a ClickOn component.
    /// </summary>
    [SerializeField] LayerMask clickableLayer;

    /// <summary>
    /// Largest orthographic size the hand zoom allows; set once in Start.
    /// </summary>
    float cameraBaseSize;
    /// <summary>
    /// World point under the cursor when the current drag began; the drag keeps this point under
    /// the cursor.
    /// </summary>
    Vector3 cameraOrigin;
    /// <summary>
    /// Offset from the camera to the world point under the cursor, measured again on each frame of
    /// a drag.
    /// </summary>
    Vector3 cameraDifference;
    /// <summary>
    /// True from the first frame the left button is seen held with the hand tool until a frame
    /// where it is up.
    /// </summary>
    bool cameraDrag;

    void Start()
    {
        // Centres the camera over the map's pixel extent, 30 units up.
        Camera.main.transform.position = new Vector3(WorldGenerator.mapPixelSize.x / 2f, 30, WorldGenerator.mapPixelSize.y / 2f);
        // The smaller tile dimension, less 5, becomes the zoom limit: a 20 by 12 tile map gives 12
        // - 5 = 7.
        if(WorldGenerator.mapTileSize.x > WorldGenerator.mapTileSize.y) { cameraBaseSize = WorldGenerator.mapTileSize.y; }
        else { cameraBaseSize = WorldGenerator.mapTileSize.x; }
        cameraBaseSize -= 5.0f;
        Camera.main.orthographicSize = cameraBaseSize;
        // camera drag
        cameraDrag = false;

        // Selects the hand with mapDiff cleared, so panning and zooming work from the first frame.
        Globals.UseHand();
    }

    /// <summary>
    /// Each frame picks the branch for the current phase, then inside it the branch for the
    /// selected tool; a tool that doesn't belong to the phase does nothing. Any return below ends
    /// the whole frame's handling.
    /// </summary>
    void Update()
    {
        // Phase 1
        if(Globals.ReturnActiveBuildPhase() == 0)
        {
            // mouse wheel
            if (Globals.ToolIsEqual(toolTypes.hand) && !Globals.mapDiff)
            {
                // zoom in / zoom out
                if (Camera.main.orthographic)
                {
                    // Scrolling applies only inside 1 to cameraBaseSize; out of range, the size
                    // snaps to 1 if below 1, or else to cameraBaseSize.
                    if (Camera.main.orthographicSize >= 1 && Camera.main.orthographicSize <= cameraBaseSize)
                    {
                        // Scrolling up gives a positive axis and shrinks the size, which zooms in.
                        // One step can leave the range: with a limit of 7, an axis of -0.1 turns
                        // 6.9 into 7.1, and the next frame sets it to 7.
                        Camera.main.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * 2;
                    }
                    else if (Camera.main.orthographicSize < 1.0f)
                    {
                        Camera.main.orthographicSize = 1.0f;
                    }
                    else
                    {
                        Camera.main.orthographicSize = cameraBaseSize;
                    }
                }

                // change postion x, y
                if (Input.GetMouseButton(0))
                {
                    // The camera-to-cursor offset is taken on every held frame, but the grab point
                    // only on the first.
                    cameraDifference = (Camera.main.ScreenToWorldPoint(Input.mousePosition)) - Camera.main.transform.position;
                    if (!cameraDrag)
                    {
                        cameraDrag = true;
                        cameraOrigin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    }
                }
                else
                {
                    // Releasing the button ends the drag, so the next press records a new grab
                    // point.
                    cameraDrag = false;
                }

                if (cameraDrag)
                {
                    // Placing the camera at the grab point minus the current offset puts the
                    // grabbed world point back under the cursor, so the map follows the mouse.
                    Camera.main.transform.position = cameraOrigin - cameraDifference;
                    // Keeps the view inside the map, with different margins per side: with size
                    // 10, aspect 1.6 and a 100 by 100 map, x stays within 14.4 to 81.6 and z
                    // within 8 to 87.5. The values are read from this component's own transform,
                    // so they track the moved camera only when this script sits on the main
                    // camera.
                    Camera.main.transform.position = new Vector3(
                        (Mathf.Clamp(transform.position.x, Camera.main.orthographicSize * (0.9f) * Camera.main.aspect, WorldGenerator.mapPixelSize.x - Camera.main.orthographicSize * (1.15f) * Camera.main.aspect)),
                        transform.position.y,
                        (Mathf.Clamp(transform.position.z, Camera.main.orthographicSize * (0.8f), WorldGenerator.mapPixelSize.y - Camera.main.orthographicSize * (1.25f)))
                    );
                }
            }//tooltypes
            // Phase 1 - Map (Road) building
            else if(Globals.ToolIsEqual(toolTypes.roadPaint))
            {
                // left mouse
                if (Input.GetMouseButtonDown(0))
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            // Returning when the cursor is over UI also skips the scroll handling
                            // below for this frame.
                            return;
                        }

                        // spawn road plane
                        hit.collider.GetComponent<ClickOn>().PaintRoad();
                    }
                }

                // mouse wheel
                float scroll = 0.0f;
                // The scroll axis times 10 serves both as the test and as the rotation amount; a
                // zero reading skips the raycast.
                if ((scroll = Input.GetAxis("Mouse ScrollWheel") * 10) != 0.0f)
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            return;
                        }

                        // Only the tile under the cursor rotates, by the scaled scroll value.
                        hit.collider.GetComponent<ClickOn>().RotateRoad(scroll);
                    }
                }
            }
            // erase
            else if (Globals.ToolIsEqual(toolTypes.roadErase))
            {
                // left mouse
                if (Input.GetMouseButtonDown(0))
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            // A click over UI erases nothing.
                            return;
                        }

                        // erase road plane
                        hit.collider.GetComponent<ClickOn>().EraseRoad();
                    }
                }
            }
        }// 0
        // 1 - Level building
        else if (Globals.ReturnActiveBuildPhase() == 1)
        {
            // mouse wheel
            if (Globals.ToolIsEqual(toolTypes.hand) && !Globals.mapDiff)
            {
                // zoom in / zoom out
                if (Camera.main.orthographic)
                {
                    // Phase 1 zooms and pans by the same rule as phase 0.
                    if (Camera.main.orthographicSize >= 1 && Camera.main.orthographicSize <= cameraBaseSize)
                    {
                        Camera.main.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * 2;
                    }
                    else if (Camera.main.orthographicSize < 1.0f)
                    {
                        Camera.main.orthographicSize = 1.0f;
                    }
                    else
                    {
                        Camera.main.orthographicSize = cameraBaseSize;
                    }
                }

                // change postion x, y
                if (Input.GetMouseButton(0))
                {
                    cameraDifference = (Camera.main.ScreenToWorldPoint(Input.mousePosition)) - Camera.main.transform.position;
                    if (!cameraDrag)
                    {
                        cameraDrag = true;
                        cameraOrigin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    }
                }
                else
                {
                    cameraDrag = false;
                }

                if (cameraDrag)
                {
                    // Same grab-point drag and the same clamp margins as in phase 0.
                    Camera.main.transform.position = cameraOrigin - cameraDifference;
                    Camera.main.transform.position = new Vector3(
                        (Mathf.Clamp(transform.position.x, Camera.main.orthographicSize * (0.9f) * Camera.main.aspect, WorldGenerator.mapPixelSize.x - Camera.main.orthographicSize * (1.15f) * Camera.main.aspect)),
                        transform.position.y,
                        (Mathf.Clamp(transform.position.z, Camera.main.orthographicSize * (0.8f), WorldGenerator.mapPixelSize.y - Camera.main.orthographicSize * (1.25f)))
                    );
                }
            }//tooltypes
            // painting
            else if (Globals.ToolIsEqual(toolTypes.buildingPaint))
            {
                // left mouse
                if (Input.GetMouseButtonDown(0))
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            return;
                        }

                        // Unlike the road and environment painters, PaintBuilding also receives
                        // the exact hit point on the tile.
                        hit.collider.GetComponent<ClickOn>().PaintBuilding(hit.point);
                    }
                }

                // mouse wheel
                float scroll = 0.0f;
                // Buildings rotate by scroll times 10, as roads do.
                if ((scroll = Input.GetAxis("Mouse ScrollWheel") * 10) != 0.0f)
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            return;
                        }

                        hit.collider.GetComponent<ClickOn>().RotateBuilding(scroll);
                    }
                }
            }
            // erase
            else if (Globals.ToolIsEqual(toolTypes.buildingErase))
            {
                // left mouse
                if (Input.GetMouseButtonDown(0))
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            return;
                        }

                        // Erases on the tile hit, after the same UI check as the painters.
                        hit.collider.GetComponent<ClickOn>().EraseBuilding();
                    }
                }
            }
        }// 1
        // 2. environment building
        else if (Globals.ReturnActiveBuildPhase() == 2)
        {
            // mouse wheel
            if (Globals.ToolIsEqual(toolTypes.hand) && !Globals.mapDiff)
            {
                // zoom in / zoom out
                if (Camera.main.orthographic)
                {
                    // Phase 2 zooms and pans by the same rule once more.
                    if (Camera.main.orthographicSize >= 1 && Camera.main.orthographicSize <= cameraBaseSize)
                    {
                        Camera.main.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * 2;
                    }
                    else if (Camera.main.orthographicSize < 1.0f)
                    {
                        Camera.main.orthographicSize = 1.0f;
                    }
                    else
                    {
                        Camera.main.orthographicSize = cameraBaseSize;
                    }
                }

                // change postion x, y
                if (Input.GetMouseButton(0))
                {
                    cameraDifference = (Camera.main.ScreenToWorldPoint(Input.mousePosition)) - Camera.main.transform.position;
                    if (!cameraDrag)
                    {
                        cameraDrag = true;
                        cameraOrigin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    }
                }
                else
                {
                    cameraDrag = false;
                }

                if (cameraDrag)
                {
                    Camera.main.transform.position = cameraOrigin - cameraDifference;
                    Camera.main.transform.position = new Vector3(
                        (Mathf.Clamp(transform.position.x, Camera.main.orthographicSize * (0.9f) * Camera.main.aspect, WorldGenerator.mapPixelSize.x - Camera.main.orthographicSize * (1.15f) * Camera.main.aspect)),
                        transform.position.y,
                        (Mathf.Clamp(transform.position.z, Camera.main.orthographicSize * (0.8f), WorldGenerator.mapPixelSize.y - Camera.main.orthographicSize * (1.25f)))
                    );
                }
            }//tooltypes
            // painting
            else if (Globals.ToolIsEqual(toolTypes.environmentPaint))
            {
                // left mouse
                if (Input.GetMouseButtonDown(0))
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            return;
                        }

                        hit.collider.GetComponent<ClickOn>().PaintEnvironment();
                    }
                }

                // mouse wheel
                float scroll = 0.0f;
                // Environment rotation uses scroll times 2, a fifth of the road and building
                // factor.
                if ((scroll = Input.GetAxis("Mouse ScrollWheel") * 2) != 0.0f)
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            return;
                        }

                        // The scaled value goes to the tile under the cursor.
                        hit.collider.GetComponent<ClickOn>().RotateEnvironment(scroll);
                    }
                }
            }
            // erase
            else if (Globals.ToolIsEqual(toolTypes.environmentErase))
            {
                // left mouse
                if (Input.GetMouseButtonDown(0))
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            return;
                        }

                        hit.collider.GetComponent<ClickOn>().EraseEnvironment();
                    }
                }
            }
        }// 2
        // 3. Car spawning | simulation
        else if (Globals.ReturnActiveBuildPhase() == 3)
        {
            // mouse wheel
            if (Globals.ToolIsEqual(toolTypes.hand) && !Globals.mapDiff)
            {
                // zoom in / zoom out
                if (Camera.main.orthographic)
                {
                    // Phase 3 keeps the same hand zoom and pan.
                    if (Camera.main.orthographicSize >= 1 && Camera.main.orthographicSize <= cameraBaseSize)
                    {
                        Camera.main.orthographicSize -= Input.GetAxis("Mouse ScrollWheel") * 2;
                    }
                    else if (Camera.main.orthographicSize < 1.0f)
                    {
                        Camera.main.orthographicSize = 1.0f;
                    }
                    else
                    {
                        Camera.main.orthographicSize = cameraBaseSize;
                    }
                }

                // change postion x, y
                if (Input.GetMouseButton(0))
                {
                    cameraDifference = (Camera.main.ScreenToWorldPoint(Input.mousePosition)) - Camera.main.transform.position;
                    if (!cameraDrag)
                    {
                        cameraDrag = true;
                        cameraOrigin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    }
                }
                else
                {
                    cameraDrag = false;
                }

                if (cameraDrag)
                {
                    Camera.main.transform.position = cameraOrigin - cameraDifference;
                    Camera.main.transform.position = new Vector3(
                        (Mathf.Clamp(transform.position.x, Camera.main.orthographicSize * (0.9f) * Camera.main.aspect, WorldGenerator.mapPixelSize.x - Camera.main.orthographicSize * (1.15f) * Camera.main.aspect)),
                        transform.position.y,
                        (Mathf.Clamp(transform.position.z, Camera.main.orthographicSize * (0.8f), WorldGenerator.mapPixelSize.y - Camera.main.orthographicSize * (1.25f)))
                    );
                }
            }
            else if (Globals.ToolIsEqual(toolTypes.carSet))
            {
                // In this phase the car setter is the only other tool; a left click hands the hit
                // tile to SetCarStart.
                if (Input.GetMouseButtonDown(0))
                {
                    // Raycast
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition).origin, Camera.main.ScreenPointToRay(Input.mousePosition).direction, out RaycastHit hit, Mathf.Infinity, clickableLayer))
                    {
                        // click on something which is not UI
                        if (EventSystem.current.IsPointerOverGameObject())
                        {
                            // A click over UI sets no start.
                            return;
                        }

                        // set start position
                        hit.collider.GetComponent<ClickOn>().SetCarStart();
                    }
                }
            }
        }// 3
    }
}
