/*
 * Coin prefab component holding one static flag shared by all.
 */
using UnityEngine;

public class coinControl : MonoBehaviour
{
    public static bool isONMagetPower;
}
