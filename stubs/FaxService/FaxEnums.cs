// Stand-in for the FAXCOMEXLib enums of the Windows fax service (only the members the fax program uses).
namespace FAXCOMEXLib
{
    public enum FAX_JOB_STATUS_ENUM
    {
        fjsPENDING = 0x1, fjsINPROGRESS = 0x2, fjsFAILED = 0x8, fjsPAUSED = 0x10, fjsNOLINE = 0x20,
        fjsRETRYING = 0x40, fjsRETRIES_EXCEEDED = 0x80, fjsCOMPLETED = 0x100, fjsCANCELED = 0x200,
        fjsCANCELING = 0x400, fjsROUTING = 0x800
    }

    public enum FAX_JOB_EXTENDED_STATUS_ENUM
    {
        fjesNONE = 0, fjesDISCONNECTED = 1, fjesINITIALIZING = 2, fjesDIALING = 3, fjesTRANSMITTING = 4,
        fjesANSWERED = 5, fjesRECEIVING = 6, fjesLINE_UNAVAILABLE = 7, fjesBUSY = 8, fjesNO_ANSWER = 9,
        fjesBAD_ADDRESS = 10, fjesNO_DIAL_TONE = 11, fjesFATAL_ERROR = 12, fjesCALL_DELAYED = 13,
        fjesCALL_BLACKLISTED = 14, fjesNOT_FAX_CALL = 15, fjesPARTIALLY_RECEIVED = 16, fjesHANDLED = 17,
        fjesCALL_COMPLETED = 18, fjesCALL_ABORTED = 19, fjesPROPRIETARY = 0x1000000
    }

    public enum FAX_SERVER_EVENTS_TYPE_ENUM
    {
        fsetOUT_QUEUE = 0x2
    }
}
