/*
 * Three common outcome codes: no error, a generic warning and a generic error.
 */
namespace QuadaLor.Core
{
    public enum ErrorCodesCommonEnum
    {
        NoError = 0,
        GenericWarning = 0x0001,
        GenericError = 0x0064,
    }
}
