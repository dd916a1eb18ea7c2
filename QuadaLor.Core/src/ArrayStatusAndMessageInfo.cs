/*
 * Pairs a status message string with an ArrayStatusEnum value.
 */
namespace QuadaLor.Core
{

    public class ArrayStatusAndMessageInfo
    {
        public string StatusMessage;

        public ArrayStatusEnum ArrayStatus;
    }
}
