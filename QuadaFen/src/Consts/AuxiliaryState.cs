/*
 * Declares three integer states that rise from 0 for Init through 1 to 2 for Finish.
 */
namespace QuadaFen.Consts
{
    public static class AuxiliaryState
    {
        public const int Init = 0;

        public const int InProgress = 1;

        public const int Finish = 2;
    }
}
