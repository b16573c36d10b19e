/*
 * Forwards a requested car type through OnChangeModelTypeCar so that listeners can swap the shown
 * model.
 */
using UnityEngine;
using UnityEngine.Events;

public class CarStill : MonoBehaviour
{
    public Car.TypeCar typeCar;

    public UnityAction<Car.TypeCar> OnChangeModelTypeCar;

    public void ChangeModelCar(Car.TypeCar typeCar)
    {
        OnChangeModelTypeCar?.Invoke(typeCar);
    }
}
