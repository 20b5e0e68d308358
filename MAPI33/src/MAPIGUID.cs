/*
 * Holds fixed byte tables and message-class strings as public static fields, grouped into classes,
 * for other code to pass along or compare against. None of it computes anything. The runtime runs
 * each class's field initializers and then its static constructor before any of that class's
 * static members is first used, so every value is ready by the time it is read. Four classes fill
 * their arrays twice: first in the field initializers, then again with the same bytes in the
 * static constructor. One class starts from zero-filled 16-byte arrays that only its static
 * constructor fills. Every field is a writable static, so all callers share the same array
 * instances and see any change made through one of them.
 */
using System;

namespace MAPI33
{
    namespace WellKnownValues
    {
        /// <summary>
        /// Seven 16-byte tables whose bytes differ only at index 0: 0x28, 0x29, then 0x80 through
        /// 0x84. Bytes 1 to 15 are identical in all seven, so any comparison meant to tell them
        /// apart must include byte 0.
        /// </summary>
        public class MAPINAMEIDGUIDS
        {
            /// <summary>
            /// Every member of this class is static, and C# does not let static members be reached
            /// through an instance, so an object built here gives access to nothing; read the
            /// fields through the type name.
            /// </summary>
            public MAPINAMEIDGUIDS()
            {
            }
            /// <summary>
            /// Runs once, before first access to any static member of this class. By then the field
            /// initializers below have already filled each array with these same bytes. This body
            /// runs last, so its values are what readers see: editing an initializer without
            /// editing the matching assignments here would have no visible effect.
            /// </summary>
            static MAPINAMEIDGUIDS()
            {
                // Index 0 is the low byte of the first group of the braced form.
                // System.Guid(byte[]) reads bytes 0 to 3 little-endian, so 0x28,0x03,0x02,0x00
                // become 00020328. Bytes 4-5 and 6-7 are likewise reversed pairs, giving 0000 and
                // 0000, and bytes 8 to 15 are taken in written order.
                PS_MAPI[0] = 0x28;                                     // {00020328-0000-0000-C000-000000000046} 
                PS_MAPI[1] = 0x03;
                PS_MAPI[2] = 0x02;
                PS_MAPI[3] = 0x00;
                PS_MAPI[4] = 0x00;
                PS_MAPI[5] = 0x00;
                PS_MAPI[6] = 0x00;
                PS_MAPI[7] = 0x00;
                // From this index on, the braced form keeps the written byte order, so 0xc0
                // followed by 0x00 appears directly as the C000 group.
                PS_MAPI[8] = 0xc0;
                PS_MAPI[9] = 0x00;
                PS_MAPI[10] = 0x00;
                PS_MAPI[11] = 0x00;
                PS_MAPI[12] = 0x00;
                PS_MAPI[13] = 0x00;
                PS_MAPI[14] = 0x00;
                PS_MAPI[15] = 0x46;

                // Differs from PS_MAPI only here at index 0 (0x29 against 0x28), which the braced
                // form shows as the last two digits of its first group.
                PS_PUBLIC_STRINGS[0] = 0x29;                                     // {00020329-0000-0000-C000-000000000046} 
                PS_PUBLIC_STRINGS[1] = 0x03;
                PS_PUBLIC_STRINGS[2] = 0x02;
                PS_PUBLIC_STRINGS[3] = 0x00;
                PS_PUBLIC_STRINGS[4] = 0x00;
                PS_PUBLIC_STRINGS[5] = 0x00;
                PS_PUBLIC_STRINGS[6] = 0x00;
                PS_PUBLIC_STRINGS[7] = 0x00;
                PS_PUBLIC_STRINGS[8] = 0xc0;
                PS_PUBLIC_STRINGS[9] = 0x00;
                PS_PUBLIC_STRINGS[10] = 0x00;
                PS_PUBLIC_STRINGS[11] = 0x00;
                PS_PUBLIC_STRINGS[12] = 0x00;
                PS_PUBLIC_STRINGS[13] = 0x00;
                // Trailing spaces aside, bytes 9 to 14 are zero in every table of this class; only
                // index 8 (0xc0) and index 15 (0x46) are nonzero after the first four bytes.
                PS_PUBLIC_STRINGS[14] = 0x00;       
                PS_PUBLIC_STRINGS[15] = 0x46;

                // The first byte now jumps to 0x80 and rises by one for each of the next four
                // tables, up to 0x84. Bytes 1 to 15 stay exactly as in PS_MAPI.
                PS_ROUTING_EMAIL_ADDRESSES[0] = 0x80;                                     // {00020380-0000-0000-C000-000000000046} 
                PS_ROUTING_EMAIL_ADDRESSES[1] = 0x03;
                PS_ROUTING_EMAIL_ADDRESSES[2] = 0x02;
                PS_ROUTING_EMAIL_ADDRESSES[3] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[4] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[5] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[6] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[7] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[8] = 0xc0;
                PS_ROUTING_EMAIL_ADDRESSES[9] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[10] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[11] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[12] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[13] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[14] = 0x00;
                PS_ROUTING_EMAIL_ADDRESSES[15] = 0x46;

                // One above the previous table's first byte, so its braced form ends its first
                // group in 81 instead of 80.
                PS_ROUTING_ADDRTYPE[0] = 0x81;                                     // {00020381-0000-0000-C000-000000000046} 
                PS_ROUTING_ADDRTYPE[1] = 0x03;
                PS_ROUTING_ADDRTYPE[2] = 0x02;
                PS_ROUTING_ADDRTYPE[3] = 0x00;
                PS_ROUTING_ADDRTYPE[4] = 0x00;
                PS_ROUTING_ADDRTYPE[5] = 0x00;
                PS_ROUTING_ADDRTYPE[6] = 0x00;
                PS_ROUTING_ADDRTYPE[7] = 0x00;
                PS_ROUTING_ADDRTYPE[8] = 0xc0;
                PS_ROUTING_ADDRTYPE[9] = 0x00;
                PS_ROUTING_ADDRTYPE[10] = 0x00;
                PS_ROUTING_ADDRTYPE[11] = 0x00;
                PS_ROUTING_ADDRTYPE[12] = 0x00;
                PS_ROUTING_ADDRTYPE[13] = 0x00;
                PS_ROUTING_ADDRTYPE[14] = 0x00;
                PS_ROUTING_ADDRTYPE[15] = 0x46;                     

                // 0x82 sits between the address-type table and the entry-id table; these five
                // routing tables are numbered consecutively in their first byte.
                PS_ROUTING_DISPLAY_NAME[0] = 0x82;                                     // {00020382-0000-0000-C000-000000000046} 
                PS_ROUTING_DISPLAY_NAME[1] = 0x03;
                PS_ROUTING_DISPLAY_NAME[2] = 0x02;
                PS_ROUTING_DISPLAY_NAME[3] = 0x00;
                PS_ROUTING_DISPLAY_NAME[4] = 0x00;
                PS_ROUTING_DISPLAY_NAME[5] = 0x00;
                PS_ROUTING_DISPLAY_NAME[6] = 0x00;
                PS_ROUTING_DISPLAY_NAME[7] = 0x00;
                PS_ROUTING_DISPLAY_NAME[8] = 0xc0;
                PS_ROUTING_DISPLAY_NAME[9] = 0x00;
                PS_ROUTING_DISPLAY_NAME[10] = 0x00;
                PS_ROUTING_DISPLAY_NAME[11] = 0x00;
                PS_ROUTING_DISPLAY_NAME[12] = 0x00;
                PS_ROUTING_DISPLAY_NAME[13] = 0x00;
                PS_ROUTING_DISPLAY_NAME[14] = 0x00;
                PS_ROUTING_DISPLAY_NAME[15] = 0x46;                     

                // Fourth routing table, first byte 0x83; byte-wise it equals
                // PS_ROUTING_DISPLAY_NAME except at this index.
                PS_ROUTING_ENTRYID[0] = 0x83;                                     // {00020383-0000-0000-C000-000000000046} 
                PS_ROUTING_ENTRYID[1] = 0x03;
                PS_ROUTING_ENTRYID[2] = 0x02;
                PS_ROUTING_ENTRYID[3] = 0x00;
                PS_ROUTING_ENTRYID[4] = 0x00;
                PS_ROUTING_ENTRYID[5] = 0x00;
                PS_ROUTING_ENTRYID[6] = 0x00;
                PS_ROUTING_ENTRYID[7] = 0x00;
                PS_ROUTING_ENTRYID[8] = 0xc0;
                PS_ROUTING_ENTRYID[9] = 0x00;
                PS_ROUTING_ENTRYID[10] = 0x00;
                PS_ROUTING_ENTRYID[11] = 0x00;
                PS_ROUTING_ENTRYID[12] = 0x00;
                PS_ROUTING_ENTRYID[13] = 0x00;
                PS_ROUTING_ENTRYID[14] = 0x00;
                PS_ROUTING_ENTRYID[15] = 0x46;                     

                // Last of the consecutive routing tables, first byte 0x84, after which the static
                // constructor ends.
                PS_ROUTING_SEARCH_KEY[0] = 0x84;                                     // {00020384-0000-0000-C000-000000000046} 
                PS_ROUTING_SEARCH_KEY[1] = 0x03;
                PS_ROUTING_SEARCH_KEY[2] = 0x02;
                PS_ROUTING_SEARCH_KEY[3] = 0x00;
                PS_ROUTING_SEARCH_KEY[4] = 0x00;
                PS_ROUTING_SEARCH_KEY[5] = 0x00;
                PS_ROUTING_SEARCH_KEY[6] = 0x00;
                PS_ROUTING_SEARCH_KEY[7] = 0x00;
                PS_ROUTING_SEARCH_KEY[8] = 0xc0;
                PS_ROUTING_SEARCH_KEY[9] = 0x00;
                PS_ROUTING_SEARCH_KEY[10] = 0x00;
                PS_ROUTING_SEARCH_KEY[11] = 0x00;
                PS_ROUTING_SEARCH_KEY[12] = 0x00;
                PS_ROUTING_SEARCH_KEY[13] = 0x00;
                PS_ROUTING_SEARCH_KEY[14] = 0x00;
                PS_ROUTING_SEARCH_KEY[15] = 0x46;                     
            }                    

            /// <summary>
            /// The initializer fixes the length at 16. The static constructor writes indices 0 to
            /// 15 into this same array, so shortening this list would make the constructor throw
            /// IndexOutOfRangeException when the type is first used.
            /// </summary>
            public static byte[] PS_MAPI = new byte[] { // {00020328-0000-0000-C000-000000000046} 
                0x28,
                0x03,
                0x02,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0xc0,
                0x00, 
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x46
            };
            /// <summary>
            /// Same layout as PS_MAPI; a byte-wise comparison of the two arrays is decided at the
            /// first element alone.
            /// </summary>
            public static byte[] PS_PUBLIC_STRINGS = new byte[]{ // {00020329-0000-0000-C000-000000000046} 
                0x29,
                0x03,
                0x02,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0xc0,
                0x00, 
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x46
            };
            /// <summary>
            /// Initializer copy of the first routing table; it must match the constructor's
            /// assignments, because the constructor's writes replace these bytes.
            /// </summary>
            public static byte[] PS_ROUTING_EMAIL_ADDRESSES = new byte[]{ // {00020380-0000-0000-C000-000000000046} 
                0x80,
                0x03,
                0x02,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0xc0,
                0x00, 
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x46
            };
            /// <summary>
            /// Equals PS_ROUTING_EMAIL_ADDRESSES except at index 0, where 0x81 replaces 0x80.
            /// </summary>
            public static byte[] PS_ROUTING_ADDRTYPE = new byte[]{ // {00020381-0000-0000-C000-000000000046} 
                0x81,
                0x03,
                0x02,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0xc0,
                0x00, 
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x46
            };
            /// <summary>
            /// The initializer and the constructor both give index 0 the value 0x82; keep the two
            /// in step when editing.
            /// </summary>
            public static byte[] PS_ROUTING_DISPLAY_NAME = new byte[]{ // {00020382-0000-0000-C000-000000000046} 
                0x82,
                0x03,
                0x02,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0xc0,
                0x00, 
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x46
            };
            /// <summary>
            /// Shares bytes 1 to 15 with every other table in this class; only 0x83 at index 0
            /// identifies it.
            /// </summary>
            public static byte[] PS_ROUTING_ENTRYID = new byte[]{ // {00020383-0000-0000-C000-000000000046} 
                0x83,
                0x03,
                0x02,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0xc0,
                0x00, 
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x46
            };
            /// <summary>
            /// Last table in the class; like the others it is one shared, writable array, so a
            /// caller that writes into it changes what every later reader sees.
            /// </summary>
            public static byte[] PS_ROUTING_SEARCH_KEY = new byte[]{ // {00020384-0000-0000-C000-000000000046} 
                0x84,
                0x03,
                0x02,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0xc0,
                0x00, 
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x46
            };
        }
        /// <summary>
        /// Eleven 16-byte tables, written in decimal and filled twice, like the class above.
        /// StorePublic, StorePrivate, ST and LTNonPrivate share their last twelve bytes
        /// (170,102,17,205,155,200,0,170,0,47,196,90) and differ only in the first four. StoreLocal
        /// and STLocal share their last ten bytes. A test that looks at part of an array can
        /// therefore confuse them.
        /// </summary>
        public class MUIDS
        {
            /// <summary>
            /// Same ordering rule as in MAPINAMEIDGUIDS. The initializers have already run when
            /// this body starts, so these assignments reproduce bytes already present, and they are
            /// the values that remain if the two copies ever disagree.
            /// </summary>
            static MUIDS()
            {
                // Decimal values describe the same bytes that hex would: 220 here is 0xDC, and
                // every value lies in the byte range 0 to 255, as the byte[] element type
                // requires.
                EmsAb[0] = 220;                                     
                EmsAb[1] = 167;
                EmsAb[2] = 64;
                EmsAb[3] = 200;
                EmsAb[4] = 192;
                EmsAb[5] = 66;
                EmsAb[6] = 16;
                EmsAb[7] = 26;
                EmsAb[8] = 180;
                EmsAb[9] = 185;
                EmsAb[10] = 8;
                EmsAb[11] = 0;
                EmsAb[12] = 43;
                EmsAb[13] = 47;
                EmsAb[14] = 225;
                EmsAb[15] = 130;

                // EmsMdb agrees with EmsAb at indices 6, 7, 10, 11 and 12 (16, 26, 8, 0, 43) but
                // not at 13 (42 against 47), so checking those shared positions alone does not
                // distinguish them.
                EmsMdb[0] = 56;
                EmsMdb[1] = 161;
                EmsMdb[2] = 187;
                EmsMdb[3] = 16;
                EmsMdb[4] = 5;
                EmsMdb[5] = 229;
                EmsMdb[6] = 16;
                EmsMdb[7] = 26;
                EmsMdb[8] = 161;
                EmsMdb[9] = 187;
                EmsMdb[10] = 8;
                EmsMdb[11] = 0;
                EmsMdb[12] = 43;
                EmsMdb[13] = 42;
                EmsMdb[14] = 86;
                EmsMdb[15] = 194;

                // StoreLocal and STLocal differ only in bytes 0 to 3 and index 5 (134 here, 146
                // there); from index 6 on they are the same.
                StoreLocal[0] = 139;                                     
                StoreLocal[1] = 204;
                StoreLocal[2] = 199;
                StoreLocal[3] = 225;
                StoreLocal[4] = 111;
                StoreLocal[5] = 134;
                StoreLocal[6] = 17;
                StoreLocal[7] = 210;
                StoreLocal[8] = 141;
                StoreLocal[9] = 88;
                StoreLocal[10] = 0;
                StoreLocal[11] = 192;
                StoreLocal[12] = 79;
                StoreLocal[13] = 174;
                StoreLocal[14] = 35;
                StoreLocal[15] = 113;

                // StorePublic and StorePrivate differ only in their first four bytes (28,131,2,16
                // against 27,85,250,32).
                StorePublic[0] = 28;                                     
                StorePublic[1] = 131;
                StorePublic[2] = 2;
                StorePublic[3] = 16;
                StorePublic[4] = 170;
                StorePublic[5] = 102;
                StorePublic[6] = 17;
                StorePublic[7] = 205;
                StorePublic[8] = 155;
                StorePublic[9] = 200;
                StorePublic[10] = 0;
                StorePublic[11] = 170;
                StorePublic[12] = 0;
                StorePublic[13] = 47;
                StorePublic[14] = 196;
                StorePublic[15] = 90;

                StorePrivate[0] = 27;                                     
                StorePrivate[1] = 85;
                StorePrivate[2] = 250;
                StorePrivate[3] = 32;
                StorePrivate[4] = 170;
                StorePrivate[5] = 102;
                StorePrivate[6] = 17;
                StorePrivate[7] = 205;
                StorePrivate[8] = 155;
                StorePrivate[9] = 200;
                StorePrivate[10] = 0;
                StorePrivate[11] = 170;
                StorePrivate[12] = 0;
                StorePrivate[13] = 47;
                StorePrivate[14] = 196;
                StorePrivate[15] = 90;

                // Holds the same 16 bytes as PR_MDB_PROVIDER.PersonalGuid, but in a separate
                // array, so the two compare equal by content and not by reference.
                StorePersonal[0] = 78;                                     
                StorePersonal[1] = 73;
                StorePersonal[2] = 84;
                StorePersonal[3] = 65;
                StorePersonal[4] = 249;
                StorePersonal[5] = 191;
                StorePersonal[6] = 184;
                StorePersonal[7] = 1;
                StorePersonal[8] = 0;
                StorePersonal[9] = 170;
                StorePersonal[10] = 0;
                StorePersonal[11] = 55;
                StorePersonal[12] = 217;
                StorePersonal[13] = 110;
                StorePersonal[14] = 0;
                StorePersonal[15] = 0;

                // Shares its last ten bytes with StoreLocal; index 5 is 146 here, which is one of
                // the few positions that separate the two.
                STLocal[0] = 181;                                     
                STLocal[1] = 143;
                STLocal[2] = 62;
                STLocal[3] = 113;
                STLocal[4] = 111;
                STLocal[5] = 146;
                STLocal[6] = 17;
                STLocal[7] = 210;
                STLocal[8] = 141;
                STLocal[9] = 88;
                STLocal[10] = 0;
                STLocal[11] = 192;
                STLocal[12] = 79;
                STLocal[13] = 174;
                STLocal[14] = 35;
                STLocal[15] = 113;

                // One of the four tables sharing the twelve-byte tail listed on the class; only
                // indices 0 to 3 (25,130,98,192) set it apart from StorePublic, StorePrivate and
                // LTNonPrivate.
                ST[0] = 25;                                     
                ST[1] = 130;
                ST[2] = 98;
                ST[3] = 192;
                ST[4] = 170;
                ST[5] = 102;
                ST[6] = 17;
                ST[7] = 205;
                ST[8] = 155;
                ST[9] = 200;
                ST[10] = 0;
                ST[11] = 170;
                ST[12] = 0;
                ST[13] = 47;
                ST[14] = 196;
                ST[15] = 90;

                // LTNonPrivate is told apart from the other three tables with the same tail only
                // by 26,68,115,144 at indices 0 to 3.
                LTNonPrivate[0] = 26;                                     
                LTNonPrivate[1] = 68;
                LTNonPrivate[2] = 115;
                LTNonPrivate[3] = 144;
                LTNonPrivate[4] = 170;
                LTNonPrivate[5] = 102;
                LTNonPrivate[6] = 17;
                LTNonPrivate[7] = 205;
                LTNonPrivate[8] = 155;
                LTNonPrivate[9] = 200;
                LTNonPrivate[10] = 0;
                LTNonPrivate[11] = 170;
                LTNonPrivate[12] = 0;
                LTNonPrivate[13] = 47;
                LTNonPrivate[14] = 196;
                LTNonPrivate[15] = 90;

                // OOP shares no twelve- or ten-byte tail with the groups above; index 10 is 0, as
                // in most tables of this class.
                OOP[0] = 129;                                     
                OOP[1] = 43;
                OOP[2] = 31;
                OOP[3] = 164;
                OOP[4] = 190;
                OOP[5] = 163;
                OOP[6] = 16;
                OOP[7] = 25;
                OOP[8] = 157;
                OOP[9] = 110;
                OOP[10] = 0;
                OOP[11] = 221;
                OOP[12] = 1;
                OOP[13] = 15;
                OOP[14] = 84;
                OOP[15] = 2;

                // Same 16 bytes as PR_AB_PROVIDER_ID.ContAb, held in a separate array. Its last
                // two bytes are zero.
                ContAb[0] = 254;                                    
                ContAb[1] = 66;
                ContAb[2] = 170;
                ContAb[3] = 10;
                ContAb[4] = 24;
                ContAb[5] = 199;
                ContAb[6] = 26;
                ContAb[7] = 16;
                ContAb[8] = 232;
                ContAb[9] = 133;
                ContAb[10] = 11;
                ContAb[11] = 101;
                ContAb[12] = 28;
                ContAb[13] = 36;
                ContAb[14] = 0;
                ContAb[15] = 0;
            }

            /// <summary>
            /// The initializer's copy runs before the static constructor and is then overwritten
            /// with equal values. The same bytes also appear as PR_AB_PROVIDER_ID.EmsAb.
            /// </summary>
            public static byte[] EmsAb = new byte[] { 220,
                                                      167,
                                                      64,
                                                      200,
                                                      192,
                                                      66,
                                                      16,
                                                      26,
                                                      180,
                                                      185,
                                                      8,
                                                      0,
                                                      43,
                                                      47,
                                                      225,
                                                      130};
            /// <summary>
            /// Initializer copy of EmsMdb; keep it in step with the constructor's assignments,
            /// since the constructor's values win.
            /// </summary>
            public static byte[] EmsMdb = new byte[] { 56,
                                                       161,
                                                       187,
                                                       16,
                                                       5,
                                                       229,
                                                       16,
                                                       26,
                                                       161,
                                                       187,
                                                       8,
                                                       0,
                                                       43,
                                                       42,
                                                       86,
                                                       194};
            /// <summary>
            /// A trailing space follows the first value here and in the next several tables; it has
            /// no effect on the array.
            /// </summary>
            public static byte[] StoreLocal = new byte[] { 139,                                     
                                                           204,
                                                           199,
                                                           225,
                                                           111,
                                                           134,
                                                           17,
                                                           210,
                                                           141,
                                                           88,
                                                           0,
                                                           192,
                                                           79,
                                                           174,
                                                           35,
                                                           113};
            /// <summary>
            /// First of the four tables sharing the twelve-byte tail; the initializer and the
            /// constructor both fix its first four bytes as 28,131,2,16.
            /// </summary>
            public static byte[] StorePublic = new byte[] { 28,                                     
                                                            131,
                                                            2,
                                                            16,
                                                            170,
                                                            102,
                                                            17,
                                                            205,
                                                            155,
                                                            200,
                                                            0,
                                                            170,
                                                            0,
                                                            47,
                                                            196,
                                                            90};
            /// <summary>
            /// StorePrivate in its initializer form; a reference comparison with StorePublic is
            /// always false, since each field holds its own array.
            /// </summary>
            public static byte[] StorePrivate = new byte[] { 27,                                     
                                                             85,
                                                             250,
                                                             32,
                                                             170,
                                                             102,
                                                             17,
                                                             205,
                                                             155,
                                                             200,
                                                             0,
                                                             170,
                                                             0,
                                                             47,
                                                             196,
                                                             90};
            /// <summary>
            /// The last two bytes are zero in this table and in ContAb, so a check that treats a
            /// trailing zero as an end marker would cut both short.
            /// </summary>
            public static byte[] StorePersonal = new byte[] { 78,                                     
                                                              73,
                                                              84,
                                                              65,
                                                              249,
                                                              191,
                                                              184,
                                                              1,
                                                              0,
                                                              170,
                                                              0,
                                                              55,
                                                              217,
                                                              110,
                                                              0,
                                                              0};
            /// <summary>
            /// STLocal in its initializer form; its tail from index 6 on matches StoreLocal.
            /// </summary>
            public static byte[] STLocal = new byte[] { 181,                                     
                                                        143,
                                                        62,
                                                        113,
                                                        111,
                                                        146,
                                                        17,
                                                        210,
                                                        141,
                                                        88,
                                                        0,
                                                        192,
                                                        79,
                                                        174,
                                                        35,
                                                        113};
            /// <summary>
            /// ST in its initializer form; its first four bytes are 25,130,98,192.
            /// </summary>
            public static byte[] ST = new byte[] { 25,                                     
                                                   130,
                                                   98,
                                                   192,
                                                   170,
                                                   102,
                                                   17,
                                                   205,
                                                   155,
                                                   200,
                                                   0,
                                                   170,
                                                   0,
                                                   47,
                                                   196,
                                                   90};
            /// <summary>
            /// LTNonPrivate in its initializer form; the constructor writes the same bytes back.
            /// </summary>
            public static byte[] LTNonPrivate = new byte[] { 26,                                     
                                                             68,
                                                             115,
                                                             144,
                                                             170,
                                                             102,
                                                             17,
                                                             205,
                                                             155,
                                                             200,
                                                             0,
                                                             170,
                                                             0,
                                                             47,
                                                             196,
                                                             90};
            /// <summary>
            /// Initializer copy of OOP; like every array here, its length is set by the number of
            /// listed values, 16.
            /// </summary>
            public static byte[] OOP = new byte[] { 129,                                     
                                                    43,
                                                    31,
                                                    164,
                                                    190,
                                                    163,
                                                    16,
                                                    25,
                                                    157,
                                                    110,
                                                    0,
                                                    221,
                                                    1,
                                                    15,
                                                    84,
                                                    2};
            /// <summary>
            /// Initializer copy of ContAb; PR_AB_PROVIDER_ID keeps an equal copy in its own field.
            /// </summary>
            public static byte[] ContAb = new byte[] { 254,                                    
                                                       66,
                                                       170,
                                                       10,
                                                       24,
                                                       199,
                                                       26,
                                                       16,
                                                       232,
                                                       133,
                                                       11,
                                                       101,
                                                       28,
                                                       36,
                                                       0,
                                                       0};
        }
        /// <summary>
        /// Repeats two MUIDS tables, EmsAb and ContAb, as separate arrays with identical bytes.
        /// Changing one class's copy, in source or at run time, leaves the other unchanged, so the
        /// two can drift apart.
        /// </summary>
        public class PR_AB_PROVIDER_ID
        {
            /// <summary>
            /// Runs after this class's two initializers and writes the same bytes again,
            /// independently of MUIDS, whose static constructor is not triggered by using this
            /// class.
            /// </summary>
            static PR_AB_PROVIDER_ID()
            {
                EmsAb[0] = 220;                                     
                EmsAb[1] = 167;
                EmsAb[2] = 64;
                EmsAb[3] = 200;
                EmsAb[4] = 192;
                EmsAb[5] = 66;
                EmsAb[6] = 16;
                EmsAb[7] = 26;
                EmsAb[8] = 180;
                EmsAb[9] = 185;
                EmsAb[10] = 8;
                EmsAb[11] = 0;
                EmsAb[12] = 43;
                EmsAb[13] = 47;
                EmsAb[14] = 225;
                EmsAb[15] = 130;

                ContAb[0] = 254;                                    
                ContAb[1] = 66;
                ContAb[2] = 170;
                ContAb[3] = 10;
                ContAb[4] = 24;
                ContAb[5] = 199;
                ContAb[6] = 26;
                ContAb[7] = 16;
                ContAb[8] = 232;
                ContAb[9] = 133;
                ContAb[10] = 11;
                ContAb[11] = 101;
                ContAb[12] = 28;
                ContAb[13] = 36;
                ContAb[14] = 0;
                ContAb[15] = 0;
            }

            /// <summary>
            /// Equal in content to MUIDS.EmsAb but a different instance; object.ReferenceEquals
            /// between the two is false.
            /// </summary>
            public static byte[] EmsAb = new byte[] { 220,
                                                      167,
                                                      64,
                                                      200,
                                                      192,
                                                      66,
                                                      16,
                                                      26,
                                                      180,
                                                      185,
                                                      8,
                                                      0,
                                                      43,
                                                      47,
                                                      225,
                                                      130};
            /// <summary>
            /// Equal in content to MUIDS.ContAb, including the two zero bytes at the end.
            /// </summary>
            public static byte[] ContAb = new byte[] { 254,                                    
                                                       66,
                                                       170,
                                                       10,
                                                       24,
                                                       199,
                                                       26,
                                                       16,
                                                       232,
                                                       133,
                                                       11,
                                                       101,
                                                       28,
                                                       36,
                                                       0,
                                                       0};
        }
        /// <summary>
        /// Message-class strings built from dot-separated segments, in which a longer value extends
        /// a shorter one: IPMTaskRequestAccept is IPMTaskRequest plus ".Accept". A plain prefix
        /// test needs the dot: "IPM.TaskRequest".StartsWith(IPMTask) is true, because the next
        /// character is 'R', not '.'. Testing against IPMTask + "." keeps task requests out. These
        /// are static fields, not const, so they can be reassigned and cannot serve as switch case
        /// labels or attribute arguments.
        /// </summary>
        public class PR_MESSAGE_CLASS
        {
            /// <summary>
            /// Besides "IPM.TaskRequest" and its two replies, IPMTaskBCMOpportunity also starts
            /// with this value followed by a dot.
            /// </summary>
            public static string IPMTask = "IPM.Task";
            public static string IPMTaskRequest = "IPM.TaskRequest";
            public static string IPMTaskRequestAccept = "IPM.TaskRequest.Accept";
            public static string IPMTaskRequestDecline = "IPM.TaskRequest.Decline";
            /// <summary>
            /// IPMNoteRulesReplyTemplate and IPMNoteRulesOofTemplate both begin with this value
            /// plus ".", so a prefix test on IPMNote + "." matches them too.
            /// </summary>
            public static string IPMNote = "IPM.Note";
            public static string IPMPost = "IPM.Post";
            /// <summary>
            /// IPMContactBCMContact and IPMContactBCMAccount extend this value by two more segments
            /// each.
            /// </summary>
            public static string IPMContact = "IPM.Contact";
            public static string IPMContactBCMContact = "IPM.Contact.BCM.Contact";
            public static string IPMContactBCMAccount = "IPM.Contact.BCM.Account";
            public static string IPMTaskBCMOpportunity = "IPM.Task.BCM.Opportunity";
            /// <summary>
            /// IPMActivityBCM extends this value by one segment, and the PhoneCall and BusinessNote
            /// values extend IPMActivityBCM by one more.
            /// </summary>
            public static string IPMActivity = "IPM.Activity";
            public static string IPMActivityBCM = "IPM.Activity.BCM";
            public static string IPMActivityBCMPhoneCall = "IPM.Activity.BCM.PhoneCall";
            public static string IPMActivityBCMBusinessNote = "IPM.Activity.BCM.BusinessNote";
            public static string IPMDistList = "IPM.DistList";
            public static string IPMStickyNote = "IPM.StickyNote"; 
            public static string IPMNoteRulesReplyTemplate = "IPM.Note.Rules.ReplyTemplate";
            public static string IPMNoteRulesOofTemplate = "IPM.Note.Rules.OofTemplate";
            /// <summary>
            /// This value and the next contain spaces and an extra dot inside "4.0". Splitting on
            /// '.' therefore gives four parts: "IPC", the text ending in "4", "0" and "Deferred
            /// Action".
            /// </summary>
            public static string IPCMicrosoftExchange40DeferredAction = "IPC.Microsoft Exchange 4.0.Deferred Action";
            public static string IPCMicrosoftExchange40DeferredError = "IPC.Microsoft Exchange 4.0.Deferred Error";
            /// <summary>
            /// Each value here is a two-segment string starting with "IPM."; unlike the IPC values
            /// above, none of them contains spaces.
            /// </summary>
            public static string IPMCheckers = "IPM.Checkers";
            public static string IPMForm = "IPM.Form";
            public static string IPMDocument = "IPM.Document";
            public static string IPMExtendedRuleMessage = "IPM.ExtendedRule.Message";
        }
        /// <summary>
        /// Five 16-byte tables, filled twice like the classes above. Global and Exchange hold
        /// identical bytes in two distinct arrays, so a reference comparison tells them apart while
        /// a byte comparison cannot.
        /// </summary>
        public class ProfileSections
        {
            /// <summary>
            /// As elsewhere, this body runs after the initializers below and rewrites the same
            /// bytes; the bytes written here are the ones callers read.
            /// </summary>
            static ProfileSections()
            {
                Global[0] = 19;                                     // GUID start 
                Global[1] = 219;
                Global[2] = 176;
                Global[3] = 200;
                Global[4] = 170;
                Global[5] = 5;
                Global[6] = 16;
                Global[7] = 26;
                Global[8] = 155;
                Global[9] = 176;
                Global[10] = 0;                         
                Global[11] = 170;                        
                Global[12] = 0;                         
                Global[13] = 47;                         
                Global[14] = 196;                        
                Global[15] = 90;                         // GUID end

                // Writes exactly the bytes just written to Global; the two fields differ only as
                // array instances.
                Exchange[0] = 19;                                     // GUID start 
                Exchange[1] = 219;
                Exchange[2] = 176;
                Exchange[3] = 200;
                Exchange[4] = 170;
                Exchange[5] = 5;
                Exchange[6] = 16;
                Exchange[7] = 26;
                Exchange[8] = 155;
                Exchange[9] = 176;
                Exchange[10] = 0;                         
                Exchange[11] = 170;                        
                Exchange[12] = 0;                         
                Exchange[13] = 47;                         
                Exchange[14] = 196;                        
                Exchange[15] = 90;                         // GUID end

                // Leading zeros such as 02 and 00 are plain decimal: C# has no octal literals, so
                // 02 is 2. Apart from indices 0 and 1, these bytes equal those of the
                // MAPINAMEIDGUIDS tables, since 192 is 0xc0 and 70 is 0x46.
                Outlook[0] = 10;                     // GUID start 
                Outlook[1] = 13;                     
                Outlook[2] = 02;                       
                Outlook[3] = 00;                        
                Outlook[4] = 00;                         
                Outlook[5] = 00;                        
                Outlook[6] = 00;                     
                Outlook[7] = 00;
                Outlook[8] = 192;                    
                Outlook[9] = 00;                        
                Outlook[10] = 00;                         
                Outlook[11] = 00;                        
                Outlook[12] = 00;                         
                Outlook[13] = 00;                         
                Outlook[14] = 00;                     
                Outlook[15] = 70;                        // GUID end 

                // Shares no long run with the other tables of this class; index 10 is 0 here, as
                // in Global, Exchange and Connection.
                Accounts[0] = 147;                                     // GUID start 
                Accounts[1] = 117;
                Accounts[2] = 207;
                Accounts[3] = 240;
                Accounts[4] = 65;
                Accounts[5] = 49;
                Accounts[6] = 17;
                Accounts[7] = 211;
                Accounts[8] = 184;
                Accounts[9] = 138;
                Accounts[10] = 0;                         
                Accounts[11] = 16;                        
                Accounts[12] = 75;                         
                Accounts[13] = 42;                         
                Accounts[14] = 102;                        
                Accounts[15] = 118;                         // GUID end

                // Connection and Global both have 0, 170, 0 at indices 10 to 12 but differ at
                // index 13 (74 against 47).
                Connection[0] = 90;                                     // GUID start 
                Connection[1] = 207;
                Connection[2] = 118;
                Connection[3] = 163;
                Connection[4] = 102;
                Connection[5] = 85;
                Connection[6] = 17;
                Connection[7] = 206;
                Connection[8] = 163;
                Connection[9] = 154;
                Connection[10] = 0;                         
                Connection[11] = 170;                        
                Connection[12] = 0;                         
                Connection[13] = 74;                         
                Connection[14] = 202;                        
                Connection[15] = 250;                         // GUID end
            }

            /// <summary>
            /// Initializer copy of Global; comments and spaces after the values have no effect on
            /// the array.
            /// </summary>
            public static byte[] Global = new byte[] { 19,
                                                      219,
                                                      176,
                                                      200,
                                                      170,
                                                      5,
                                                      16,
                                                      26,
                                                      155,
                                                      176,                   
                                                      0,   
                                                      170,  
                                                      0,  
                                                      47,  
                                                      196,  
                                                      90};  
            /// <summary>
            /// Byte-for-byte the same list as Global; editing one without the other, here and in
            /// the constructor, makes them diverge.
            /// </summary>
            public static byte[] Exchange = new byte[] { 19,
                                                        219,
                                                        176,
                                                        200,
                                                        170,
                                                        5,
                                                        16,
                                                        26,
                                                        155,
                                                        176,                   
                                                        0,   
                                                        170,  
                                                        0,  
                                                        47,  
                                                        196,  
                                                        90};  
            /// <summary>
            /// Initializer copy with the same leading-zero decimal literals as the constructor; its
            /// sixteen values match the assignments above.
            /// </summary>
            public static byte[] Outlook = new byte[] { 10,                   
                                                       13,                    
                                                       02,                  
                                                       00,                   
                                                       00,                    
                                                       00,                   
                                                       00,                   
                                                       00,
                                                       192,                  
                                                       00,                   
                                                       00,                    
                                                       00,                   
                                                       00,                    
                                                       00,                    
                                                       00,                   
                                                       70};                   
            /// <summary>
            /// Initializer copy of Accounts; it must agree with the constructor's sixteen
            /// assignments.
            /// </summary>
            public static byte[] Accounts = new byte[] { 147,
                                                        117,
                                                        207,
                                                        240,
                                                        65,
                                                        49,
                                                        17,
                                                        211,
                                                        184,
                                                        138,                   
                                                        0,   
                                                        16,  
                                                        75,  
                                                        42,  
                                                        102,  
                                                        118};  
            /// <summary>
            /// Initializer copy of Connection; the constructor overwrites it with equal bytes on
            /// first use of the class.
            /// </summary>
            public static byte[] Connection = new byte[] { 90,
                                                          207,
                                                          118,
                                                          163,
                                                          102,
                                                          85,
                                                          17,
                                                          206,
                                                          163,
                                                          154,                   
                                                          0,   
                                                          170,  
                                                          0,  
                                                          74,  
                                                          202,  
                                                          250};  
        }
        /// <summary>
        /// Variable-length byte strings instead of 16-byte tables. With no static constructor,
        /// their field initializers are the only source of their values. All eight begin with the
        /// same seven bytes. OidOle1 and OidOle2 each add one byte to OidOle, and the two Storage
        /// arrays add one more to those, so OidOle is a prefix of four others and a prefix test
        /// cannot separate them from it.
        /// </summary>
        public class PR_ATTACH_ENCODING
        {
            /// <summary>
            /// Nine bytes; OidTnef and OidMacBinary differ only at index 7 (0x0A here, 0x0B there),
            /// so comparing only the last byte would match both.
            /// </summary>
            public static byte[] OidTnef = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x03, 0x0A, 0x01 };
            /// <summary>
            /// Nine bytes ending in 0x03. Equality checks must compare length as well as bytes,
            /// since OidOle1 and OidOle2 start with this exact sequence.
            /// </summary>
            public static byte[] OidOle = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x03, 0x0A, 0x03 };
            /// <summary>
            /// Ten bytes: OidOle followed by 0x01. OidOle1Storage in turn starts with this
            /// sequence.
            /// </summary>
            public static byte[] OidOle1 = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x03, 0x0A, 0x03, 0x01 };
            /// <summary>
            /// Eleven bytes, the longest here: OidOle1 followed by 0x01.
            /// </summary>
            public static byte[] OidOle1Storage = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x03, 0x0A, 0x03, 0x01, 0x01 };
            /// <summary>
            /// OidOle followed by 0x02; it differs from OidOle1 only in its last byte.
            /// </summary>
            public static byte[] OidOle2 = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x03, 0x0A, 0x03, 0x02 };
            /// <summary>
            /// OidOle2 followed by 0x01; same length as OidOle1Storage, from which it differs only
            /// at index 9 (0x02 against 0x01).
            /// </summary>
            public static byte[] OidOle2Storage = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x03, 0x0A, 0x03, 0x02, 0x01 };
            /// <summary>
            /// The only array here with 0x0B at index 7; every other array has 0x0A there.
            /// </summary>
            public static byte[] OidMacBinary = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x03, 0x0B, 0x01 };
            /// <summary>
            /// Nine bytes, like OidTnef and OidOle; those three differ only in the last byte (0x01,
            /// 0x03, 0x04), so equality must compare every byte.
            /// </summary>
            public static byte[] OidMimeTag = new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x14, 0x03, 0x0A, 0x04 };
        }
        /// <summary>
        /// Eight 16-byte tables that start as zero-filled new byte[16] arrays and get their values
        /// only from the static constructor. That constructor runs before any of these fields is
        /// first read, so readers see the filled bytes. The constructor writes indices 0 to 15, so
        /// each array must keep at least 16 elements.
        /// </summary>
        public class PR_MDB_PROVIDER
        {
            /// <summary>
            /// The field initializers allocate the arrays before this body runs, which is why
            /// indexing them here is valid. This body is the only place these bytes are set.
            /// </summary>
            static PR_MDB_PROVIDER()
            {
                // Indices 10 and 11 here are 8 and 0, as in MUIDS.EmsAb and EmsMdb, but the other
                // bytes differ from both.
                PrimaryUserGuid[0] = 84;
                PrimaryUserGuid[1] = 148;
                PrimaryUserGuid[2] = 161;
                PrimaryUserGuid[3] = 192;
                PrimaryUserGuid[4] = 41;
                PrimaryUserGuid[5] = 127;
                PrimaryUserGuid[6] = 16;
                PrimaryUserGuid[7] = 27;
                PrimaryUserGuid[8] = 165;
                PrimaryUserGuid[9] = 135;
                PrimaryUserGuid[10] = 8;
                PrimaryUserGuid[11] = 0;
                PrimaryUserGuid[12] = 43;
                PrimaryUserGuid[13] = 42;
                PrimaryUserGuid[14] = 37;
                PrimaryUserGuid[15] = 23;

                // DelegateGuid has 0 at index 3 and 0, 170, 0 at indices 10 to 12.
                DelegateGuid[0] = 158;
                DelegateGuid[1] = 180;
                DelegateGuid[2] = 119;
                DelegateGuid[3] = 0;
                DelegateGuid[4] = 116;
                DelegateGuid[5] = 228;
                DelegateGuid[6] = 17;
                DelegateGuid[7] = 206;
                DelegateGuid[8] = 140;
                DelegateGuid[9] = 94;
                DelegateGuid[10] = 0;
                DelegateGuid[11] = 170;
                DelegateGuid[12] = 0;
                DelegateGuid[13] = 66;
                DelegateGuid[14] = 84;
                DelegateGuid[15] = 226;

                // PublicGuid shares bytes 6 to 15 with MUIDS.StorePublic, StorePrivate, ST and
                // LTNonPrivate, but not bytes 4 and 5 (175 and 247 here, 170 and 102 there), so it
                // matches none of them.
                PublicGuid[0] = 120;
                PublicGuid[1] = 178;
                PublicGuid[2] = 250;
                PublicGuid[3] = 112;
                PublicGuid[4] = 175;
                PublicGuid[5] = 247;
                PublicGuid[6] = 17;
                PublicGuid[7] = 205;
                PublicGuid[8] = 155;
                PublicGuid[9] = 200;
                PublicGuid[10] = 0;
                PublicGuid[11] = 170;
                PublicGuid[12] = 0;
                PublicGuid[13] = 47;
                PublicGuid[14] = 196;
                PublicGuid[15] = 90;

                // XportGuid has 0, 170, 0, 74 at indices 10 to 13, the same run as
                // ProfileSections.Connection, but the bytes around it differ.
                XportGuid[0] = 169;
                XportGuid[1] = 6;
                XportGuid[2] = 64;
                XportGuid[3] = 224;
                XportGuid[4] = 214;
                XportGuid[5] = 147;
                XportGuid[6] = 17;
                XportGuid[7] = 205;
                XportGuid[8] = 175;
                XportGuid[9] = 149;
                XportGuid[10] = 0;
                XportGuid[11] = 170;
                XportGuid[12] = 0;
                XportGuid[13] = 74;
                XportGuid[14] = 53;
                XportGuid[15] = 195;

                // Same sixteen bytes as MUIDS.StorePersonal, ending in two zeros, but held in this
                // class's own array.
                PersonalGuid[0] = 78;
                PersonalGuid[1] = 73;
                PersonalGuid[2] = 84;
                PersonalGuid[3] = 65;
                PersonalGuid[4] = 249;
                PersonalGuid[5] = 191;
                PersonalGuid[6] = 184;
                PersonalGuid[7] = 1;
                PersonalGuid[8] = 0;
                PersonalGuid[9] = 170;
                PersonalGuid[10] = 0;
                PersonalGuid[11] = 55;
                PersonalGuid[12] = 217;
                PersonalGuid[13] = 110;
                PersonalGuid[14] = 0;
                PersonalGuid[15] = 0;

                // Close to MUIDS.StoreLocal and STLocal in its tail, but it differs at index 9 (78
                // against 88), so a full 16-byte comparison keeps them apart.
                LocalStoreGuid[0] = 45;
                LocalStoreGuid[1] = 229;
                LocalStoreGuid[2] = 107;
                LocalStoreGuid[3] = 161;
                LocalStoreGuid[4] = 100;
                LocalStoreGuid[5] = 110;
                LocalStoreGuid[6] = 17;
                LocalStoreGuid[7] = 210;
                LocalStoreGuid[8] = 141;
                LocalStoreGuid[9] = 78;
                LocalStoreGuid[10] = 0;
                LocalStoreGuid[11] = 192;
                LocalStoreGuid[12] = 79;
                LocalStoreGuid[13] = 174;
                LocalStoreGuid[14] = 35;
                LocalStoreGuid[15] = 113;

                // Every byte of PersistStoreGuid is nonzero except none at all; unlike most tables
                // here, it has no 0 at index 10.
                PersistStoreGuid[0] = 152;
                PersistStoreGuid[1] = 162;
                PersistStoreGuid[2] = 61;
                PersistStoreGuid[3] = 103;
                PersistStoreGuid[4] = 98;
                PersistStoreGuid[5] = 207;
                PersistStoreGuid[6] = 77;
                PersistStoreGuid[7] = 52;
                PersistStoreGuid[8] = 130;
                PersistStoreGuid[9] = 121;
                PersistStoreGuid[10] = 219;
                PersistStoreGuid[11] = 250;
                PersistStoreGuid[12] = 106;
                PersistStoreGuid[13] = 80;
                PersistStoreGuid[14] = 139;
                PersistStoreGuid[15] = 49;

                // IrisGuid also has no zero byte, and its index 6 (161) differs from the 16, 17 or
                // 26 common at that position in the other tables.
                IrisGuid[0] = 75;
                IrisGuid[1] = 69;
                IrisGuid[2] = 6;
                IrisGuid[3] = 238;
                IrisGuid[4] = 240;
                IrisGuid[5] = 177;
                IrisGuid[6] = 161;
                IrisGuid[7] = 71;
                IrisGuid[8] = 170;
                IrisGuid[9] = 5;
                IrisGuid[10] = 87;
                IrisGuid[11] = 41;
                IrisGuid[12] = 125;
                IrisGuid[13] = 10;
                IrisGuid[14] = 8;
                IrisGuid[15] = 74;
            }

            /// <summary>
            /// Allocated zero-filled by the initializer and filled by the static constructor before
            /// any caller can read it; the length of 16 is what the constructor's writes to indices
            /// 0 to 15 rely on.
            /// </summary>
            public static byte[] PrimaryUserGuid = new byte[16];
            public static byte[] DelegateGuid = new byte[16];
            public static byte[] PublicGuid = new byte[16];
            public static byte[] XportGuid = new byte[16];
            /// <summary>
            /// Same zero-then-fill order as the fields around it; its final content equals
            /// MUIDS.StorePersonal.
            /// </summary>
            public static byte[] PersonalGuid = new byte[16];
            public static byte[] LocalStoreGuid = new byte[16];
            public static byte[] PersistStoreGuid = new byte[16];
            /// <summary>
            /// Last allocation before the constructor body runs; like the others it is a shared,
            /// writable array, so writes through it are seen by every later reader.
            /// </summary>
            public static byte[] IrisGuid = new byte[16];
        }
    }
}
