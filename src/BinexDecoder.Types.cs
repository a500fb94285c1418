/*
 * Declares the value types that the partial BinexDecoder class fills while decoding. One
 * observation epoch (obs_zhi) nests per-satellite entries (each_sv), and each of those nests
 * per-signal blocks (each_obs_block) made of a code struct, four flag structs and range and phase
 * parts. GPS_Ephemeris, GLONASS_Ephemeris and Compass_Ephemeris each hold one broadcast ephemeris.
 * Every type here is a struct, so assigning or passing one by value copies its fields, but the
 * arrays and strings inside are references that the copies share. A new instance has every array
 * and string null and every number zero until code sets them.
 */
using System;

namespace BRANOVO
{
    public partial class BinexDecoder
    {
        //The data items encoded are listed and described in the following table.
        public struct systimeoffset
        {
            public byte Satellite_system_ID;
            public int Satellite_system_timeoffset;
            public String Satellite_bianhao;
        }

        /// <summary>
        /// Top-level record for one epoch; both timeoffset and guancezhi start null and must be
        /// allocated before any element is written.
        /// </summary>
        public struct obs_zhi
        {
            public String id;
            public double time;
            /// <summary>
            /// satellites_number is a byte, so it can count at most 255 satellites.
            /// </summary>
            public nsv_flags nsv;
            public rxclkoff receiver_clock_offset;
            public systimeheader timeheader;
            public systimeoffset[] timeoffset;
            /// <summary>
            /// Elements are structs, so update them through guancezhi[i].field; changing a foreach
            /// variable or a local copy leaves the array element unchanged.
            /// </summary>
            public each_sv[] guancezhi;
        }
        public struct each_sv
        {
            public byte sv_id;
            public svid satellite_ID;
            /// <summary>
            /// Same copy rule as guancezhi: write into obs_block[j] in place, or store a modified
            /// copy back into the array.
            /// </summary>
            public each_obs_block[] obs_block;
        }
        public struct each_obs_block
        {
            /// <summary>
            /// Every block holds all four flag structs, so a flag struct that was never filled
            /// still reads as zeros rather than being absent.
            /// </summary>
            public obs_code Observation_code;
            public obsflag0 obsflag_0;
            public obsflag1 obsflag_1;
            public obsflag2 obsflag_2;
            public obsflag3 obsflag_3;
            public double cno;
            public rang weiju;
            public phase xianwei;
            public double doppler;
            /// <summary>
            /// A ushort holds slip counts from 0 to 65535.
            /// </summary>
            public ushort slip_count;
        }

        public struct nsv_flags
        {
            public byte satellites_number;
            public byte timeoffset_flags;
            public byte rxclkoff_flags;
        }
        public struct rxclkoff
        {
            public int receiver_clock_offset;
            public byte millisecond_reset_flag;
        }
        public struct systimeheader
        {
            public byte referenced_time_Satellite_system_ID;
            public byte number_n;
            public String referenced_time_Satellite_bianhao;
        }
        public struct svid
        {
            public byte Satellite_ID;
            public byte obs_block_number;
            public byte sv_healthy_flag;
            public String Satellite_bianhao;
        }

        public struct obs_code
        {
            public byte obs_code_id;
            public byte cycle_slip_flag;
            public String obs_code_bianma;
            public byte follows_flag;
        }

        public struct obsflag0
        {
            public byte obsflag_id;
            public byte doppler_flag;
            public byte slip_count_flag;
            public byte slip_count_big;
            public byte ReducedPhaseAccuracy;
            public byte ExpandedDelta;
            public byte follows_flag;
        }

        public struct obsflag1
        {
            public byte aux_block_id;
            public byte rang_smoothed;
            public byte phase_smoothed;
            public byte Multipath_reduction_flag;
            public byte follows_flag;
        }

        public struct obsflag2
        {
            public byte aux_block_id;
            /// <summary>
            /// This is signed, unlike the other flag fields, so it can hold values from -128 to
            /// 127.
            /// </summary>
            public sbyte glonass_channel_number;
            public byte follows_flag;
        }

        public struct obsflag3
        {
            public byte aux_block_id;
            public byte follows_flag;
        }

        /// <summary>
        /// All five members are doubles, so intermediate parts and the combined weiju value share
        /// one numeric type.
        /// </summary>
        public struct rang
        {
            public double cno_ls;   //just a number 
            public double range_and_reference_range_2bit;
            public double range_and_reference_range_3bit;
            public double weiju_5bit;//just a number 
            public double weiju;
        }

        public struct phase
        {
            public double phase_range_bit6_1;
            public double phase_range_bit6_0;
            public double phase_range;
            public double cno_lsb_bit6_0;
        }

        /// <summary>
        /// The week is unsigned, while ToW and ToC are signed ints.
        /// </summary>
        public struct GPS_Ephemeris
        {
            //GPS_broadcast_ephemeris
            public byte subrecord_ID;

            public byte prn;

            public uint GPS_week;
            public int ToW;
            public int ToC;

            public double TGD;

            /// <summary>
            /// IODC and IODE are ints here but doubles in Compass_Ephemeris, so code that moves
            /// these values between the two structs needs an explicit cast.
            /// </summary>
            public int IODC;
            public double af2;
            public double af1;
            public double af0;

            public int IODE;
            public double delta_n;
            public double m0;
            public double e;
            public double sqrt_a;
            public double Cic;
            public double Crc;
            public double Cis;
            public double Crs;
            public double Cuc;
            public double Cus;

            public double OMEGA0;
            public double omega;
            public double i0;
            public double OMEGA_dot;
            public double i_dot;

            public double user_range_accuracy;

            public byte SV_health_coded;
            public byte curve_fit_interval;
            public byte L2P_data_flag;
            public byte L2_channel;
        }

        /// <summary>
        /// Time fields here are unsigned ints, while the clock and state-vector terms are doubles.
        /// </summary>
        public struct GLONASS_Ephemeris
        {
            public byte subrecord_ID;
            public byte slot;
            public uint GLONASS_day_number;
            public uint time_of_day;
            public double TauN;
            public double GammaN;
            public uint tk;

            //ECEF state vectors of Satellite
            public double X_position;
            public double X_velocity;
            public double X_acceleration;
            public double Y_position;
            public double Y_velocity;
            public double Y_acceleration;
            public double Z_position;
            public double Z_velocity;
            public double Z_acceleration;

            public byte MSB_from_Bn_word;
            public byte Cn_from_almanac;
            public byte Cn_available;
            public byte SV_health;
            /// <summary>
            /// Signed like glonass_channel_number in obsflag2, with the same -128 to 127 range.
            /// </summary>
            public sbyte channel_number;
            public byte age_of_operation;
            public byte leap_seconds;
            public double TauGPS;
            public double L1L2Delta;
        }

        public struct Compass_Ephemeris
        {
            public byte subrecord_ID;

            public byte prn;

            public uint Compass_week;
            public int ToW;
            public int ToC;
            public int ToE;
            public double af2;
            public double af1;
            public double af0;

            public double delta_n;
            public double m0;
            public double e;
            public double sqrt_a;
            public double Cic;
            public double Crc;
            public double Cis;
            public double Crs;
            public double Cuc;
            public double Cus;

            public double OMEGA0;
            public double omega;
            public double i0;
            public double OMEGA_dot;
            public double i_dot;

            public byte sv_health;

            public double IODC;
            public double IODE;
            /// <summary>
            /// The numeric code and specify_nav_type_string are separate fields, so setting one
            /// does not update the other.
            /// </summary>
            public byte specify_nav_type;
            public string specify_nav_type_string;
            public double URAI;
            public double TGD1;
            public double TGD2;
            /// <summary>
            /// TGD2_flag is a separate byte from the TGD2 value, so a zero TGD2 cannot be told
            /// apart from an unset one without reading this flag.
            /// </summary>
            public byte TGD2_flag;
            /// <summary>
            /// Like specify_nav_type, this code has a separate string field that must be set on its
            /// own.
            /// </summary>
            public byte specify_message_source;
            public string specify_message_source_string;
        }
    }
}
