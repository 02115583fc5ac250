/*
 * Reads one gear-compose row holding a gold cost and up to two stat/value pairs, narrowing each
 * stat type to HP, ATT or DEF as it is read.
 */
using System;

[Serializable]
public class DTGearCompose : Data
{
    public int ID;                              // Output Gear ID;
    public int NeedGold;                        // 합성시 필요한 골드
    public eStat MainStat1;                     // 스텟 종류1 (HP, ATT, DEF)
    public int MainStatValue1;                  //스텟값1
    public eStat MainStat2;                     //스텟 종류2 (HP, ATT, DEF)
    public int MainStatValue2;                  //스텟값2

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        NeedGold = IntParse("NeedGold");
        MainStat1 = EnumParse<eStat>("MainStat1");
        // Any other stat type becomes eStat.None, while MainStatValue1 is still read as given. For
        // example, a row with another stat and value 50 ends up as None with 50.
        switch (MainStat1)
        {
            case eStat.HP:
            case eStat.ATT:
            case eStat.DEF:
                break;

            default:
                MainStat1 = eStat.None;
                break;
        }

        MainStatValue1 = IntParse("MainStatValue1");

        MainStat2 = EnumParse<eStat>("MainStat2");
        // Applies the same narrowing as MainStat1.
        switch (MainStat2)
        {
            case eStat.HP:
            case eStat.ATT:
            case eStat.DEF:
                break;

            default:
                MainStat2 = eStat.None;
                break;
        }

        MainStatValue2 = IntParse("MainStatValue2");
    }

    public override void ParseLocalText()
    {
    }
}
