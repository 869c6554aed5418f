namespace TORREBEX.Communication
{
    /// <summary>
    /// Field types of a T2 packet, valued by their type codes. The callers name each type under
    /// several spellings; every spelling they use is kept as an alias of its type.
    /// </summary>
    public enum T2PackerFieldType
    {
        String = 'S',
        STRING = String, Str = String, STR = String, S = String, StringType = String, Str_Type = String,
        STRING_TYPE = String, sfString = String, T2_STRING = String, Varchar = String, STRING_FIELD = String,
        TYPE_STRING = String, T2_PACKER_FIELD_TYPE_STRING = String, FLD_STRING = String, F_STRING = String,
        VARCHAR = String, T2TYPE_STRING = String, varchar = String, hspftString = String, StringField = String,
        DFD_TYPE_STR = String, PCHAR = String,

        Char = 'C',
        CHAR = Char, C = Char, Chars = Char, CharType = Char, Character = Char, hspftChar = Char, sfChar = Char,
        FLD_CHAR = Char, TYPE_CHAR = Char, T2_CHAR = Char, T2TYPE_CHAR = Char, CHAR_FIELD = Char,
        T2_PACKER_FIELD_TYPE_CHAR = Char, DFD_TYPE_CHAR = Char, Char_Type = Char, F_CHAR = Char, CharField = Char,
        @char = Char, CHAR_TYPE = Char,

        Int = 'I',
        INT = Int, I = Int, Iteger = Int, IntType = Int, Integer = Int, Int32 = Int, INT32 = Int, F_INT = Int,
        UINT32 = Int, LongInt = Int, hspftInt = Int, T2_INT = Int, T2TYPE_INT = Int, INT_TYPE = Int, IntField = Int,
        sfInt = Int, TYPE_INT = Int, T2_PACKER_FIELD_TYPE_INT = Int, LONG = Int, Long = Int, LONG_FIELD = Int,
        Int_Type = Int, Int4 = Int, FLD_INT = Int, Numeric_INT32 = Int, Number = Int, INTEGER = Int, INT4 = Int,
        DFD_TYPE_INT = Int, @int = Int, INT64 = Int, Under = Int,

        Double = 'D',
        DOUBLE = Double, D = Double, T2TYPE_DOUBLE = Double, TYPE_DOUBLE = Double, F_Double = Double,
        sfDouble = Double, DoubleType = Double, DOUBLE_TYPE = Double, DOUBL = Double, DBNUMERIC = Double,
        Money = Double, Float = Double,

        Raw = 'R',
        RAW = Raw, raw = Raw, R = Raw, CLOB = Raw, P = Raw, PACKER = Raw,
    }
}
