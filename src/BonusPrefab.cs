using UnityEngine;

//вынесено в класс - просто для удобства
[System.Serializable]
public class BonusPrefab
{
    public GameObject bp;
    public int dropChance;
}
