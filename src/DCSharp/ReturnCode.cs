/*
 * Process exit codes, numbered in order from Ok = 0, so Bad_Params is 1 and Task_Not_Found is 11.
 */
namespace DCSharp
{
    enum ReturnCode
    {
        Ok = 0,
        Bad_Params,
        Bad_Flag,
        File_Exists,
        Task_Returns_Error,
        Task_InnerException,
        File_Not_Exists,
        Compile_Errors,
        No_Description_Found,
        Open_DLL,
        DTasks_Class_Not_Found,
        Task_Not_Found
    }
}
