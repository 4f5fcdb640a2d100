/*
 * Shows exactly one of several number objects by index and hides the rest; number must be a valid
 * index into numbers.
 */
using UnityEngine;

public class NumberList : MonoBehaviour
{
    public GameObject[] numbers;

    public void SetNumber(int number)
    {
        for(int i = 0; i < numbers.Length; ++i)
        {
            // Checking activeSelf first skips SetActive on objects already in the wanted state.
            if(numbers[i].activeSelf == true)
            {
                numbers[i].SetActive(false);
            }
        }
        if(numbers[number].activeSelf == false)
        {
            numbers[number].SetActive(true);
        }
    }
}
