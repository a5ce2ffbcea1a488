/*
 * A timer that Motor creates for its rotation. Nothing reads it yet, so it holds nothing.
 */
public class Timer
{
}
