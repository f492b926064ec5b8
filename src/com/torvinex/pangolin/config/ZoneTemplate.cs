/*
 * Holds a zone's layout and difficulty settings: the road chunks it uses at the start, middle,
 * transition and end, overlays, fauna, a selection weight, and separate enemy and speed difficulty
 * values. ReadKey fills one field for each numbered key, and Write sends each field back under the
 * same number. The two methods must keep the same key-to-field map and the same read/write pairs
 * (ReadInt with an int cast, ReadFloat with float), or saved data will load into the wrong fields.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class ZoneTemplate : RakshaItem
    {


        [DefaultValue("")]
        public string id = "";
        /// <summary>
        /// Starts at 1, and Write leaves it out while it is exactly 1f, so a zone read from data
        /// with no key 2 still gets weighting 1.
        /// </summary>
        [DefaultValue(1f)]
        public float weighting = 1f;
        [DefaultValue(false)]
        public bool specialZone;
        [DefaultValue(MissionTagType.NA)]
        public MissionTagType missionTag;
        [DefaultValue(null)]
        public ZoneFaunaTemplate Fauna;
        [DefaultValue(null)]
        public RoadChunkTemplate startChunk;
        /// <summary>
        /// Starts as an empty array rather than null, so loops over it work before any data is
        /// read; key 7 replaces the whole array rather than appending to it.
        /// </summary>
        public RoadChunkTemplate[] chunks = new RoadChunkTemplate[] {};
        [DefaultValue(null)]
        public RoadChunkTemplate transitionChunk;
        [DefaultValue(null)]
        public RoadChunkTemplate endChunk;
        public RoadChunkTemplate[] overlays = new RoadChunkTemplate[] {};
        /// <summary>
        /// No initializer, so a new instance holds the enum's numeric 0; Write tests against 0, so
        /// it is left out whenever that is its value.
        /// </summary>
        [DefaultValue(DifficultyType.Scaling)]
        public DifficultyType enemyDifficulty;
        [DefaultValue(1f)]
        public float enemyDifficultyFactor = 1f;
        [DefaultValue(1f)]
        public float enemyDifficultyFixed = 1f;
        [DefaultValue(DifficultyType.Scaling)]
        public DifficultyType speedDifficulty;
        [DefaultValue(0f)]
        public float speedDifficultyIncreaseFactor;
        [DefaultValue(1f)]
        public float speedDifficultyFixed = 1f;
        public ZoneTemplate()
        {
        }

        /// <summary>
        /// Each case reads exactly one value, using the same type that Write used for that key.
        /// Keys 7 and 10 replace their whole arrays. Any other key goes to Skip and leaves every
        /// field as it was, so data that carries unknown keys still loads the known ones.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    weighting = _input.ReadFloat();
                    break;
                case 3:
                    specialZone = _input.ReadBool();
                    break;
                case 4:
                    // The int is cast straight to the enum with no range check, so an unlisted
                    // number is kept as it is.
                    missionTag = (MissionTagType)_input.ReadInt();
                    break;
                case 5:
                    Fauna = (ZoneFaunaTemplate)_input.ReadObject(typeof(ZoneFaunaTemplate));
                    break;
                case 6:
                    startChunk = (RoadChunkTemplate)_input.ReadObject(typeof(RoadChunkTemplate));
                    break;
                case 7:
                    {
                        chunks = (RoadChunkTemplate[])_input.ReadObjects(typeof(RoadChunkTemplate));
                        break;
                    }
                case 8:
                    transitionChunk = (RoadChunkTemplate)_input.ReadObject(typeof(RoadChunkTemplate));
                    break;
                case 9:
                    endChunk = (RoadChunkTemplate)_input.ReadObject(typeof(RoadChunkTemplate));
                    break;
                case 10:
                    {
                        overlays = (RoadChunkTemplate[])_input.ReadObjects(typeof(RoadChunkTemplate));
                        break;
                    }
                case 11:
                    enemyDifficulty = (DifficultyType)_input.ReadInt();
                    break;
                case 12:
                    enemyDifficultyFactor = _input.ReadFloat();
                    break;
                case 13:
                    enemyDifficultyFixed = _input.ReadFloat();
                    break;
                case 14:
                    speedDifficulty = (DifficultyType)_input.ReadInt();
                    break;
                case 15:
                    speedDifficultyIncreaseFactor = _input.ReadFloat();
                    break;
                case 16:
                    speedDifficultyFixed = _input.ReadFloat();
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Emits keys 1 to 16 in order, each only when the field differs from a fresh instance's
        /// value. For example, weighting 1f is left out, but speedDifficultyIncreaseFactor 0.5f is
        /// written under key 15. Because ReadKey leaves absent keys untouched, a fresh instance
        /// that reads the output back ends up with the same values.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (weighting != 1f)
            {
                _output.Write(2, weighting);
            }

            if (specialZone)
            {
                _output.Write(3, specialZone);
            }

            if (missionTag != 0)
            {
                _output.Write(4, (int)missionTag);
            }

            if (Fauna != null)
            {
                _output.Write(5, Fauna, true);
            }

            if (startChunk != null)
            {
                _output.Write(6, startChunk, true);
            }

            // Arrays are written whenever they are non-null, so an empty chunks array still goes
            // out under key 7. A null array is left out and reads back as the empty initializer
            // array.
            if (chunks != null)
            {
                _output.Write(7, chunks);
            }

            if (transitionChunk != null)
            {
                _output.Write(8, transitionChunk, true);
            }

            if (endChunk != null)
            {
                _output.Write(9, endChunk, true);
            }

            if (overlays != null)
            {
                _output.Write(10, overlays);
            }

            if (enemyDifficulty != 0)
            {
                _output.Write(11, (int)enemyDifficulty);
            }

            if (enemyDifficultyFactor != 1f)
            {
                _output.Write(12, enemyDifficultyFactor);
            }

            if (enemyDifficultyFixed != 1f)
            {
                _output.Write(13, enemyDifficultyFixed);
            }

            if (speedDifficulty != 0)
            {
                _output.Write(14, (int)speedDifficulty);
            }

            if (speedDifficultyIncreaseFactor != 0f)
            {
                _output.Write(15, speedDifficultyIncreaseFactor);
            }

            if (speedDifficultyFixed != 1f)
            {
                _output.Write(16, speedDifficultyFixed);
            }

        }
    }


}
