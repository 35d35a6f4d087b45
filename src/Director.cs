/*
 * Serves as the base for game-mode directors: Awake calls the virtual FindElements so subclasses
 * can locate scene objects before DirectorStart, and the other virtual members are empty defaults.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Director : MonoBehaviour
{
    public delegate void scoreChangeEvent(int score);

    public static event scoreChangeEvent ApplyScore;

    public int respawnCount = 2;

    public int RespawnCount
    {
        get { return respawnCount; }
        set { respawnCount = value; }
    }

    void Awake()
    {
        FindElements();
    }

    public virtual void SetWaveNum(int newWaveNum) { }
    public virtual void DirectorStart() { }
    public virtual int GetMaxGameTime() { return 0; }
    public virtual void SetLevelRating() { }

	protected void ShuffleList<T>(IList<T> list)
    {
        for (int i = 0; i < list.Count; i++) 
        {
            T value = list[i];
            // Random.Range with ints excludes the upper bound, so rnd lies in i..Count-1, which
            // makes this a Fisher–Yates shuffle.
            int rnd = Random.Range(i, list.Count);
            list[i] = list[rnd];
            list[rnd] = value;
        }
	}

    protected virtual void FindElements() { }
}
