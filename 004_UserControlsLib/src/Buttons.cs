/*
 * Four button identifiers, BtnOk through BtnNo, valued zero to three.
 */
namespace UserControlsLib
{
    public enum Buttons { BtnOk, BtnCancel, BtnYes, BtnNo }
}
