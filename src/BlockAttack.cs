/*
 * Animates a group of blocks that pop up in waves around the player. Init must run first: it
 * caches the children of each row child as a list, places the group half a unit below the player
 * with the player's rotation, and schedules its own destruction after 4 s. Attack then starts one
 * coroutine per block, delayed row by row, and each coroutine lifts its block and drops it back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class BlockAttack : MonoBehaviour
{
    private List<List<GameObject>> blocks;

    public void Init(Vector3 playerPosition, Quaternion playerRotation)
    {
        blocks = new List<List<GameObject>>();

        for (int i = 0; i < transform.childCount; i++) {
            Transform row = transform.GetChild(i);

            var list = new List<GameObject>();

            for (int j = 0; j < row.childCount; j++) {
                GameObject block = row.GetChild(j).gameObject;

                list.Add(block);
            }

            blocks.Add(list);                        
        }

        transform.position = playerPosition + new Vector3(0, -0.5f, 0);
        transform.rotation = playerRotation;
        
        Destroy(gameObject, 4f);
    }

    public void Attack()
    {
        // Rows start 0.15 s apart from a 0.25 s base, so row 0 waits 0.25 s, row 1 0.40 s and row
        // 2 0.55 s. Within each row the block at index 1 rises 0.9 and the others 0.5.
        var delay = 0.25f;
        var randomHeight = 0.5f;

        foreach(var list in blocks) {
            
            int i = 0;

            foreach (var block in list) {
                
                if (i == 1) {
                    StartCoroutine(AttackProcess(delay, block, 0.9f));
                }
                else {
                    StartCoroutine(AttackProcess(delay, block, randomHeight));
                }
                i++;
            }

            delay += 0.15f;
        }
    }

    private IEnumerator AttackProcess(float delay, GameObject block, float maxHeight)
    {
        float t = 0;
        float rDelay = Random.Range(-0.2f, 0.5f);
        Random.Range(0f, 0.2f);

        Vector3 initPosition = block.transform.position;

        Vector3 startPosition = initPosition;
        Vector3 targetPosition = new Vector3(block.transform.position.x, block.transform.position.y + maxHeight, block.transform.position.z);

        yield return new WaitForSeconds(delay);

        // t advances by 6 per second, so each half of the motion takes about 1/6 s and a full rise
        // and fall about a third of a second. The assignments after each loop snap the block to
        // the exact end point, which the loop stops short of.
        while (t < 1) {
            block.transform.position = Vector3.Lerp(startPosition, targetPosition, t);

            t += 6f * Time.deltaTime;
            yield return null;
        }

        block.transform.position = targetPosition;

        startPosition = targetPosition;
        targetPosition = initPosition;

        t = 0;

        while (t < 1) {
            block.transform.position = Vector3.Lerp(startPosition, targetPosition, t);
            t += 6f * Time.deltaTime;
            yield return null;
        }

        block.transform.position = targetPosition;


    }
}
