/*
 * Plays one hex-grid level in which the player clears cells to trap the mouse, hera. Start gives
 * every non-empty cell a random sprite and subscribes to its clicks. It also reads hera's starting
 * cell from the parent's name and picks a random direction. Each valid click clears a cell and
 * calls MouseMove, which checks for an edge escape, then runs a flood-fill trap test, then steps
 * hera through MoveMouse. MoveMouse tweens the step and hands clicks back. Results leave through
 * TrapTheMouseLevelDone (1 trapped, 0 escaped) and DoSound (0 escape, 1 trapped, 2 click).
 * CellController gives each cell its grid position and neighbour list for the flood fill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;
using EduUtils.GameUtil;
using EduUtils.Events;
using DG.Tweening;

/// <summary>
/// Must be a direct child of the TrapTheMouse object. Start scans that object's grid to find its
/// own indices and every cell whose centre lies within neighbourDistance.
/// </summary>
public class CellController:MonoBehaviour {
    /// <summary>
    /// World-space radius. It has to reach the centres of adjacent cells, or CheckMouseTrapped will
    /// miss paths.
    /// </summary>
    public float neighbourDistance = 1.48f;
    public GridPoint position;
    public List<ObjectSequence> neighbours = new List<ObjectSequence>();
    
    private MultiDimensionalSpriteArray[] grid;
    
    private void Start() {
        // Rebuilt from empty, so entries set in the inspector are discarded.
        neighbours = new List<ObjectSequence>();
        grid = transform.parent.gameObject.GetComponent<TrapTheMouse>().grid;
        for(int i=0;i<grid.Length;i++) {
            for(int j=0;j<grid[i].elements.Length;j++) {
                // The cell's own entry sets position as (column i, row j) and is kept out of its
                // neighbours.
                if(grid[i][j].gameObject == gameObject) {
                    position = new GridPoint(i,j);
                } else {
                    if(Vector3.Distance(grid[i][j].transform.position,transform.position) <= neighbourDistance) {
                        neighbours.Add(grid[i][j]);
                    }
                }
            }
        }
    }
}

public class TrapTheMouse : MonoBehaviour
{
    public ParticleSystemCleaner goodEffectPrefab;
    public ParticleSystemCleaner poofEffectPrefab;
    /// <summary>
    /// Indexed [x][y]. The bound checks use grid[0].elements.Length for every column, so all
    /// columns are expected to share that length.
    /// </summary>
    public MultiDimensionalSpriteArray[] grid;
    public Transform hera;
    
    

    public float timeCalcSpeed = 0.1f;
    /// <summary>
    /// Duration, in seconds, of each step tween and of the escape tween.
    /// </summary>
    public float mouseMoveSpeed = 0.5f;

    private ObjectSequence heraBody;
    public Animator moveAnim;
    /// <summary>
    /// Cleared on each accepted click. MoveMouse's tween completion sets it again unless hera has
    /// reached an edge.
    /// </summary>
    public bool canClick;

    public event UnityEngine.Events.UnityAction<int> TrapTheMouseLevelDone;
    public event UnityEngine.Events.UnityAction<int> DoSound;

    private Randomizer rndHex;

    private void Start()
    {
        // The range starts at 1 so the random look never picks child 0, which is the cleared
        // state. The child count of the first cell is used for all cells.
        rndHex = new Randomizer(1,grid[0].elements[0].children.Length-1,false);
        heraBody = hera.transform.GetChild(1).GetComponent<ObjectSequence>();
        for(int i = 0;i<grid.Length;i++)
        {
            for(int j=0;j<grid[i].elements.Length;j++)
            {
                // Cells already on child 0 stay empty and get no click handler.
                if (grid[i].elements[j].CurrentChildIndex != 0)
                {
                    // Once the randomizer runs out of numbers it is reset, so every open cell
                    // still gets a look.
                    if(!rndHex.randomRule.hasNumbersLeft()) { // RESET THE BLOODY RANDOMIZER
                        rndHex.randomRule.Reset();
                    }
                    grid[i].elements[j].setCurrentChildIndex(rndHex.getRandom(false));
                    grid[i].elements[j].gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += CellClicked;
                }
            }
        }

        // The parent's name is split on '_' and parts 1 and 2 are parsed as x and y. For example,
        // a name of the form A_3_4 gives mouseX 3 and mouseY 4. A name without two integer parts
        // throws here.
        string[] nameValues = hera.parent.name.Split('_');

        mouseX = int.Parse(nameValues[1]);
        mouseY = int.Parse(nameValues[2]);
        // The int overload of Random.Range excludes the max, so this gives 0 to 3.
        mouseDirection = Random.Range(0,4);

        putQ();
    }

    private void CellClicked(ObjectSequence target, MouseEventType type) {
        if(type == MouseEventType.MOUSE_UP && canClick) {
            // Clicking hera's own cell does nothing and does not use up the turn.
            if(hera.parent.gameObject == target.gameObject) return;
            if(DoSound!=null) { DoSound(2); }
            canClick = false;
            // Unsubscribing keeps a cleared cell from being clicked again.
            target.gameObject.GetComponent<SequenceMouseEvent>().MouseEvent -= CellClicked;
            Instantiate(poofEffectPrefab,target.transform.position,Quaternion.identity);
            target.setCurrentChildIndex(0);
            MouseMove();
        }
    }

    /// <summary>
    /// Checks only the six adjacent cells, with columns offset by parity. For even mouseX 2 and
    /// mouseY 3 it checks rows 2 and 3 in columns 1 and 3, plus (2,2) and (2,4). MouseMove uses
    /// IsMouseTrapped2 instead.
    /// </summary>
    private bool IsMouseTrapped()
    {
        int mouseY_above;
        int mouseY_below;
        
        if(mouseX % 2 == 0)
        {
            mouseY_above = mouseY-1;
            mouseY_below = mouseY;
        } else {
            mouseY_above = mouseY;
            mouseY_below = mouseY+1;
        }

        if (mouseX - 1 >= 0)
        {
            if (mouseY_above >= 0)
            {
                if (grid[mouseX - 1][mouseY_above].CurrentChildIndex != 0) return false;
            }
            if (mouseY_below >= 0)
            {
                if (grid[mouseX - 1][mouseY_below].CurrentChildIndex != 0) return false;
            }
                
        }
        
        if(mouseX+1 < grid.Length)
        {
            if(mouseY_above < grid[0].elements.Length)
            {
                if(grid[mouseX + 1][mouseY_above].CurrentChildIndex != 0) return false;
            }
            if(mouseY_below < grid[0].elements.Length)
            {
                if(grid[mouseX+1][mouseY_below].CurrentChildIndex != 0) return false;
            }
        }

        if(mouseY-1 >= 0)
        {
            if(grid[mouseX][mouseY-1].CurrentChildIndex != 0) return false;
        }

        if(mouseY+1 < grid[0].elements.Length)
        {
            if(grid[mouseX][mouseY+1].CurrentChildIndex != 0) return false;
        }
        
        return true;
    }

    /// <summary>
    /// Flood-fills from hera's cell through cells whose child index is not 0 and counts the edge
    /// cells reached. The mouse is trapped when it reaches none.
    /// </summary>
    private bool IsMouseTrapped2() {
        List<ObjectSequence> usedCells = new List<ObjectSequence>();
        int exitCount = 0;
        CheckMouseTrapped(grid[mouseX][mouseY],usedCells,ref exitCount);

        return exitCount == 0;
    }

    /// <summary>
    /// The start cell is visited whatever its index. Recursion depth can reach the number of open
    /// cells, and usedCells.Contains is a linear scan.
    /// </summary>
    private void CheckMouseTrapped(ObjectSequence currentCell, List<ObjectSequence> usedCells, ref int exitCount) {
        GridPoint gp = currentCell.gameObject.GetComponent<CellController>().position;
        if(gp.x == 0 || gp.x == grid.Length-1 || gp.y == 0 || gp.y == grid[0].elements.Length-1 ) {
            exitCount++;
        }
        usedCells.Add(currentCell);

        foreach(ObjectSequence os in currentCell.gameObject.GetComponent<CellController>().neighbours) {
            if(!usedCells.Contains(os) && os.CurrentChildIndex != 0) {
                CheckMouseTrapped(os,usedCells,ref exitCount);
            }
        }
    }


    /// <summary>
    /// Columns are checked before rows, so a corner cell reports 0 or 2. The codes match
    /// MouseEscaped's switch: 0 is +3 y, 1 is +3 x, 2 is -3 y and 3 is -3 x.
    /// </summary>
    private int CanMouseEscape()
    {
        if (mouseX == 0) return 0;
        if(mouseX == grid.Length-1) return 2;
        if (mouseY == 0) return 3;
        if (mouseY == grid[0].elements.Length - 1) return 1;
        return -1;
    }

    private int mouseX, mouseY, mouseDirection;
    private void MouseMove()
    {
        
        // The escape test runs first. Once it returns -1, mouseX and mouseY are at least 1 from
        // every edge, so the unguarded x±1 and y±1 indexing below stays in range.
        int escaped_dir = CanMouseEscape();
        if(escaped_dir != -1)
        {
            StartCoroutine(MouseEscaped(escaped_dir));
            return;
        }

        if (IsMouseTrapped2())
        {
            MouseTrapped();
            return;
        }

        int mouseY_diag;
       
        // Directions 0 and 2 try the same row in column x-1 or x+1, then the parity diagonal.
        // Direction 1 tries y+1 and direction 3 tries y-1, then both side columns in random order.
        // A blocked direction picks a different one at random and recurses.
        switch (mouseDirection)
        {
        case 0:
                // Example: in column 2 (even), direction 0 tries (1,3) and then (1,2) from row 3.
                // In column 3 (odd) it tries (2,3) and then (2,4).
                if (mouseX % 2 == 0)
                {
                    mouseY_diag = mouseY - 1;
                }
                else
                {
                    mouseY_diag = mouseY + 1;
                }
                if (grid[mouseX-1][mouseY].CurrentChildIndex != 0 )
                {
                    MoveMouse(mouseX-1, mouseY);
                    return;
                }

                if (grid[mouseX - 1][mouseY_diag].CurrentChildIndex != 0)
                {
                    MoveMouse(mouseX - 1, mouseY_diag);
                    return;
                }
                do
                {
                    mouseDirection = Random.Range(0, 4);
                } while (mouseDirection == 0);

                MouseMove();
                break;
            case 1:
                if (mouseX % 2 == 0)
                {
                    mouseY_diag = mouseY;
                }
                else
                {
                    mouseY_diag = mouseY + 1;
                }

                if (grid[mouseX][mouseY+1].CurrentChildIndex != 0 )
                {
                    MoveMouse(mouseX, mouseY+1);
                    return;
                }


                // Random.Range(0,2) gives 0 or 1, so this is a coin toss over which side column is
                // tried first.
                if (Random.Range(0,2) == 0)
                {
                    if (grid[mouseX - 1][mouseY_diag].CurrentChildIndex != 0)
                    {
                        MoveMouse(mouseX - 1, mouseY_diag);
                        return;
                    }

                    if (grid[mouseX + 1][mouseY_diag].CurrentChildIndex != 0)
                    {
                        MoveMouse(mouseX + 1, mouseY_diag);
                        return;
                    }
                    do
                    {
                        mouseDirection = Random.Range(0, 4);
                    } while (mouseDirection == 1);

                    MouseMove();
                }
                else
                {
                    if (grid[mouseX + 1][mouseY_diag].CurrentChildIndex != 0)
                    {
                        MoveMouse(mouseX + 1, mouseY_diag);
                        return;
                    }

                    if (grid[mouseX - 1][mouseY_diag].CurrentChildIndex != 0)
                    {
                        MoveMouse(mouseX - 1, mouseY_diag);
                        return;
                    }
                    do
                    {
                        mouseDirection = Random.Range(0, 4);
                    } while (mouseDirection == 1);

                    MouseMove();
                }
                break;
            case 2:
                if (mouseX % 2 == 0)
                {
                    mouseY_diag = mouseY - 1;
                }
                else
                {
                    mouseY_diag = mouseY + 1;
                }
                if (grid[mouseX+1][mouseY].CurrentChildIndex != 0)
                {
                    MoveMouse(mouseX+1, mouseY);
                    return;
                }

                if (grid[mouseX + 1][mouseY_diag].CurrentChildIndex != 0)
                {
                    MoveMouse(mouseX + 1, mouseY_diag);
                    return;
                }
                do
                {
                    mouseDirection = Random.Range(0, 4);
                } while (mouseDirection == 2);

                MouseMove();

                break;
            case 3:
                if (mouseX % 2 == 0)
                {
                    mouseY_diag = mouseY - 1;
                }
                else
                {
                    mouseY_diag = mouseY;
                }
                if (grid[mouseX][mouseY-1].CurrentChildIndex != 0 )
                {
                    MoveMouse(mouseX, mouseY-1);
                    return;
                }

                if (Random.Range(0, 2) == 0)
                {
                    if (grid[mouseX - 1][mouseY_diag].CurrentChildIndex != 0)
                    {
                        MoveMouse(mouseX - 1, mouseY_diag);
                        return;
                    }

                    if (grid[mouseX + 1][mouseY_diag].CurrentChildIndex != 0)
                    {
                        MoveMouse(mouseX + 1, mouseY_diag);
                        return;
                    }
                    do
                    {
                        mouseDirection = Random.Range(0, 4);
                    } while (mouseDirection == 3);

                    MouseMove();
                }
                else
                {
                    if (grid[mouseX + 1][mouseY_diag].CurrentChildIndex != 0)
                    {
                        MoveMouse(mouseX + 1, mouseY_diag);
                        return;
                    }

                    if (grid[mouseX - 1][mouseY_diag].CurrentChildIndex != 0)
                    {
                        MoveMouse(mouseX - 1, mouseY_diag);
                        return;
                    }
                    do
                    {
                        mouseDirection = Random.Range(0, 4);
                    } while (mouseDirection == 3);

                    MouseMove();
                }
                break;
        }
    }

    /// <summary>
    /// mouseX and mouseY are updated at once, while hera is reparented to the target cell and slid
    /// to local zero, its centre. The parent is what CellClicked compares against to ignore hera's
    /// own cell.
    /// </summary>
    private void MoveMouse(int newX, int newY)
    {
        mouseX = newX;
        mouseY = newY;
        hera.parent = grid[newX][newY].transform;
        hera.gameObject.transform.LookAt2D(grid[newX][newY].gameObject.transform);
        RotateMouse(grid[newX][newY].transform.position);
        moveAnim.enabled = true;
        moveAnim.Play("move",0);
        hera.gameObject.transform.DOLocalMove(Vector3.zero,mouseMoveSpeed,false).SetEase(Ease.Linear).OnComplete(() => {

            moveAnim.enabled = false;
            // A step that lands on an edge starts the escape and leaves canClick false. Otherwise
            // the player gets the next turn.
            int escaped_dir = CanMouseEscape();
            if(escaped_dir != -1)
            {
                StartCoroutine(MouseEscaped(escaped_dir));
            } else {
                canClick = true;
            }
        });
    }

    /// <summary>
    /// Turns the mouse toward targetPosition. The -90 turns the sprite's up axis
    /// toward the target. A target straight to the right gives atan2 0, so -90°. A target straight
    /// above gives 0°.
    /// </summary>
    private void RotateMouse(Vector3 targetPosition)
    {
        Vector3 difference = targetPosition - hera.transform.position;
        double radDiff = Mathf.Atan2(difference.y, difference.x);
        Quaternion newRot = Quaternion.AngleAxis((float)(radDiff * (180 / System.Math.PI) - 90), Vector3.forward);

        hera.transform.rotation = newRot;
    }

    /// <summary>
    /// Sound 0 plays at once. After 1.4 seconds hera switches to its second child with body frame
    /// 0, then slides 3 units out along the escape direction after a further 1-second delay.
    /// EndGameBad runs on completion.
    /// </summary>
    private IEnumerator MouseEscaped(int dir)
    {

        if(DoSound!=null) { DoSound(0); }

        yield return new WaitForSeconds(1.4f);
        Vector3 escapeTo;
        switch (dir)
        {
            case 0:
                escapeTo = new Vector3(hera.transform.position.x, hera.transform.position.y + 3, 0);
                break;
            case 1:
                escapeTo = new Vector3(hera.transform.position.x + 3, hera.transform.position.y, 0);
                break;
            case 2:
                escapeTo = new Vector3(hera.transform.position.x, hera.transform.position.y - 3, 0);
                break;
            case 3:
                escapeTo = new Vector3(hera.transform.position.x - 3, hera.transform.position.y, 0);
                break;
            // Codes outside 0 to 3 escape upward, the same as 0.
            default:
                escapeTo = new Vector3(hera.transform.position.x, hera.transform.position.y + 3, 0);
                break;
        }
        RotateMouse(escapeTo);
        hera.transform.rotation = Quaternion.identity;
        hera.transform.GetChild(0).gameObject.SetActive(false);
        hera.transform.GetChild(1).gameObject.SetActive(true);
        heraBody.setCurrentChildIndex(0);
        hera.gameObject.transform.DOMove(escapeTo, mouseMoveSpeed, false).SetEase(Ease.Linear).SetDelay(1.0f).OnComplete(EndGameBad);

        
    }

    /// <summary>
    /// Shows the second child with body frame 1, where an escape uses frame 0. canClick stays false
    /// from the click that led here. The level result is only sent when the particle effect reports
    /// it has finished.
    /// </summary>
    private void MouseTrapped()
    {
        
        hera.transform.rotation = Quaternion.identity;
        hera.transform.GetChild(0).gameObject.SetActive(false);
        hera.transform.GetChild(1).gameObject.SetActive(true);

        heraBody.setCurrentChildIndex(1);
        Debug.Log("MOUSE TRAPPED");
        if(DoSound!=null) {DoSound(1);}
        Instantiate(goodEffectPrefab, hera.transform.position, Quaternion.identity).ParticleSystemDone += EndGameGood;
    }

    private void EndGameGood(ParticleSystemEvent target) {
        if(TrapTheMouseLevelDone!=null) { TrapTheMouseLevelDone(1); }
    }

    private void EndGameBad() {
        if(TrapTheMouseLevelDone!=null) { TrapTheMouseLevelDone(0); }
    }

    /// <summary>
    /// Shows the first child and hides the second, the reverse of both end states, then opens the
    /// first turn.
    /// </summary>
    private void putQ()
    {
        hera.transform.GetChild(0).gameObject.SetActive(true);
        hera.transform.GetChild(1).gameObject.SetActive(false);
        canClick = true;
    }

}
