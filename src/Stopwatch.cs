/*
 * Shows a number from 0 to 1000 on digit lists. Values below 100 use the two-digit group and
 * values from 100 to 999 use the three-digit group, while 1000 is shown as 999. Both groups are
 * turned off first, so only one of them is ever visible.
 */
using UnityEngine;

public class Stopwatch : MonoBehaviour
{
    public GameObject twoDigitParent;
    public NumberList twoDigitLeft;
    public NumberList twoDigitRight;

    public GameObject threeDigitParent;
    public NumberList threeDigitLeft;
    public NumberList threeDigitMiddle;
    public NumberList threeDigitRight;

    public void SetTime(int time)
    {
        // Negative input becomes 0, and anything above 1000 becomes 1000.
        time = Mathf.Clamp(time, 0, 1000);
        
        twoDigitParent.SetActive(false);
        threeDigitParent.SetActive(false);

        if (time < 100)
        {
            twoDigitParent.SetActive(true);

            if (time < 10)
            {
                twoDigitLeft.SetNumber(0);
                twoDigitRight.SetNumber(time);
            }
            else
            {
                // Example: 47 gives a ones digit of 7 and a tens digit of 4.
                int leftOne = time % 10;
                int leftTen = (time - leftOne) / 10;

                twoDigitLeft.SetNumber(leftTen);
                twoDigitRight.SetNumber(leftOne);
            }
        }
        else if (time < 1000)
        {
            threeDigitParent.SetActive(true);

            // Example: 358 leaves 58, so hundreds is 3; 58 then splits into 5 and 8.
            int left = time % 100;
            int hundreds = (time - left) / 100;

            int rightOne = left % 10;
            int rightTen = (left - rightOne) / 10;

            threeDigitLeft.SetNumber(hundreds);
            threeDigitMiddle.SetNumber(rightTen);
            threeDigitRight.SetNumber(rightOne);
        }
        else
        {
            threeDigitParent.SetActive(true);

            // After the clamp, only 1000 reaches this branch, and it is capped at 999.
            threeDigitLeft.SetNumber(9);
            threeDigitMiddle.SetNumber(9);
            threeDigitRight.SetNumber(9);
        }
    }
}
