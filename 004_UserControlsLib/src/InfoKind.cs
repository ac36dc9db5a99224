/*
 * Four message kinds, Info, Question, Warning and Error, valued zero to three.
 */
namespace UserControlsLib
{
    public enum InfoKind { Info, Question, Warning, Error }
}
