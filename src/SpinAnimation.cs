using System.Globalization;
using UnityEngine;

public class SpinAnimation : MapObjectDataInjection
{
    public float speed;

    public override string GetData()
    {
        return speed.ToString(CultureInfo.InvariantCulture);
    }

    public override void SetData(string dataString)
    {
        // Parses with the invariant culture, matching GetData's ToString; non-numeric text throws.
        speed = float.Parse(dataString, CultureInfo.InvariantCulture);
    }

    void Update()
    {
        // Rotates about the local z axis by speed degrees per second.
        transform.localEulerAngles += Vector3.forward * (speed * Time.deltaTime);
    }
}
