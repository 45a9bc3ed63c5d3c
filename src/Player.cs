/*
 * Drives the player character. Update reads the arrow keys while Level.IS_RUNNING is set and no
 * attack is in progress, picks one direction and facing, and drops alternating footprints.
 * FixedUpdate moves the rigidbody at SPEED along that direction. Pressing Ctrl triggers an attack,
 * limited by a cooldown and by the level's playerCanAttack flag. On time-up or being eaten, a
 * death coroutine plays an animation, raises onPlayerDestroy, spawns the fractured prefab and
 * destroys this object. Init must run before the first frame because Update and FixedUpdate depend
 * on what it sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Player : Entity
{

    private readonly Vector3 START_ROTATION = new Vector3(0f, 90f, 0f);
    private const float SPEED = 2f;
    private const float NEARBY_THRESHOLD = 0.32f;
    private const float NEAR_THRESHOLD = 0.05f;
    /// <summary>
    /// Seconds of movement between footprints.
    /// </summary>
    private float footstepTimeOut = 0.3f;
    /// <summary>
    /// The sign flips after each print, so prints land on alternating sides of the path.
    /// </summary>
    private float footstepOffset = 0.1f;

    private SDLevel levelSD;
    private SDGrid gridSD;
    private Rigidbody rigidBody;

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GameObject footstepPrefab;

    private Vector3 moveDirection;
    private bool isMoving;
    private float currentFootstepTimeOut;
    private bool isDancing;

    private float attackTimeout;
    private bool isAttacking;
    private float currentAttackTimeout;
    [SerializeField]
    private GameObject blockAttackPrefab;
    [SerializeField]
    private GameObject playerFracturedPrefab;


    public void Init(SDLevel levelSD)
    {
        this.levelSD = levelSD;
        this.gridSD = levelSD.grid;
        rigidBody = GetComponent<Rigidbody>();
        transform.rotation = Quaternion.Euler(START_ROTATION);
        // The player starts at the origin, 2 units up, facing yaw 90.
        transform.position = new Vector3(0f, 2f, 0f);
        isMoving = false;
        currentFootstepTimeOut = 0f;
        isDancing = false;
        attackTimeout = 1f;
        // Starting the timer at the cooldown value makes the first attack available immediately.
        currentAttackTimeout = attackTimeout;
        isAttacking = false;
    }
    

    void Update()
    {
        if (Level.IS_RUNNING && !isAttacking)
        {
            // The else-if chain allows only one direction per frame, with the priority up, down,
            // left, right.
            if (Input.GetKey(KeyCode.UpArrow))
            {
                SetMovement(Vector3.forward);
                AudioListener.IS_MOVING = true;
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                SetMovement(Vector3.back);
                AudioListener.IS_MOVING = true;
            }
            else if (Input.GetKey(KeyCode.LeftArrow))
            {
                SetMovement(Vector3.left);
                AudioListener.IS_MOVING = true;
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                SetMovement(Vector3.right);
                AudioListener.IS_MOVING = true;
            }
            
            // Releasing any arrow key stops movement, even if another key is still held; the next
            // frame's GetKey check restarts movement in the held direction.
            if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow))
            {
                isMoving = false;
                animator.SetBool("isMoving", false);
                AudioListener.IS_MOVING = false;
            }


            if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
            {
                // Example: with a 1-second cooldown, a second attack 0.7 seconds after the first
                // is ignored; the timer only advances while play is running and no attack is in
                // progress.
                if (levelSD.playerCanAttack && currentAttackTimeout >= attackTimeout) Attack();
            }

            if (isMoving)
            {
                // Example: at 60 frames per second, the 0.3-second interval gives one footprint
                // about every 18 frames.
                if (currentFootstepTimeOut < footstepTimeOut)
                {
                    currentFootstepTimeOut += Time.deltaTime;
                }
                else
                {
                    // The offset is applied across the direction of travel: along x when moving
                    // forward or back, along z when moving sideways.
                    if (moveDirection == Vector3.back || moveDirection == Vector3.forward)
                        Instantiate(footstepPrefab, new Vector3(transform.position.x + footstepOffset, 0f, transform.position.z), Quaternion.identity);
                    else
                        Instantiate(footstepPrefab, new Vector3(transform.position.x, 0f, transform.position.z + footstepOffset), Quaternion.identity);

                    currentFootstepTimeOut = 0f;

                    footstepOffset *= -1f;
                }
            }
            else
            {
                currentFootstepTimeOut = 0f;
            }
            currentAttackTimeout += Time.deltaTime;
        }
        else
        {
            // While stopped or attacking, the walk animation and the movement sound flag are
            // cleared every frame.
            animator.SetBool("isMoving", false);
            AudioListener.IS_MOVING = false;
            if (isDancing)
            {
                // During the level-complete dance, the facing is forced to a fixed yaw every
                // frame.
                transform.rotation = Quaternion.Euler(new Vector3(0f,125f,0f));
            }
        }
    }


    private void FixedUpdate()
    {
        if (Level.IS_RUNNING)
        {
            if (isMoving)
            {
                // Example: at SPEED 2 and a 0.02-second fixed step, each step moves 0.04 units.
                rigidBody.MovePosition(transform.position + moveDirection * Time.fixedDeltaTime * SPEED);
            }
        }
    }


    private void SetMovement(Vector3 direction)
    {
        isMoving = true;
        animator.SetBool("isMoving", true);
        transform.rotation = GetRotationForDirection(direction);
        moveDirection = direction;
    }

    /// <summary>
    /// Any vector other than the four axis directions returns the identity rotation.
    /// </summary>
    Quaternion GetRotationForDirection(Vector3 direction)
    {
        Quaternion directionQuaternion = Quaternion.identity;

        if (direction == Vector3.left)
        {
            directionQuaternion = Quaternion.Euler(new Vector3(0f, 270f, 0f));
        }
        else if (direction == Vector3.right)
        {
            directionQuaternion = Quaternion.Euler(new Vector3(0f, 90f, 0f));
        }
        else if (direction == Vector3.forward)
        {
            directionQuaternion = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        }
        else if (direction == Vector3.back)
        {
            directionQuaternion = Quaternion.Euler(new Vector3(0f, 180f, 0f));
        }
        return directionQuaternion;
    }


    #region events

    private void OnTimeIsUp()
    {
        Death();
    }

    private void OnEatenByEnemy()
    {
        Death();
    }

    private void OnFullExploration()
    {
        // The finished level's number is passed to the animator before the completion trigger
        // fires.
        animator.SetInteger("levelNr", levelSD.levelNr);
        animator.SetTrigger("levelComplete");
        isDancing = true;
    }
    #endregion


    #region block attack system
    /// <summary>
    /// Clearing isMoving halts FixedUpdate movement, and isAttacking blocks input until
    /// resetAttackState clears it 0.5 seconds later.
    /// </summary>
    private void Attack()
    {
        isMoving = false;
        gameEventManager.onPlayerAttack.Raise();
        currentAttackTimeout = 0f;
        animator.SetTrigger("attack");
        BlockAttack block = Instantiate(blockAttackPrefab).GetComponent<BlockAttack>();
        block.Init(transform.position, transform.rotation);
        block.Attack();
        isAttacking = true;
        StartCoroutine(resetAttackState());
    }

    private IEnumerator resetAttackState()
    {
        yield return new WaitForSeconds(0.5f);
        isAttacking = false;
    }
    #endregion block attack system

    #region death process

    private void Death()
    {
        StartCoroutine(DeathProcess());
    }


    /// <summary>
    /// The 1.5-second wait lets the death animation play before the player is replaced by the
    /// fractured prefab.
    /// </summary>
    private IEnumerator DeathProcess()
    {
        animator.SetTrigger("death");
        yield return new WaitForSeconds(1.5f);
        gameEventManager.onPlayerDestroy.Raise();
        Instantiate(playerFracturedPrefab, this.transform.position, Quaternion.identity);
        Destroy(this.gameObject);
    }
    #endregion

}
