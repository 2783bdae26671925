/*
 * Numeric codes for section kinds in an EWF segment file, where zero stands for not valid.
 */
namespace QUABEVIK.Libewfcs {
    internal enum SectionTypeValue {
        NotValid = 0,
        Header = 1,
        Volume = 2,        
        Table = 3,
        Next = 4,
        Done = 5,
        Header2 = 6,
        Disk = 7,
        Data = 8,
        Sectors = 9,
        Table2 = 10,
        LTree = 11,
        Digest = 12,
        Hash = 13,
    }
}
