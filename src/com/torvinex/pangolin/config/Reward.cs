/*
 * Defines a weighted reward entry and six payload subclasses, each keeping its own fields in a
 * nested block under its own key from 10 to 15. The shared id, weighting, quantity and chest id
 * sit at keys 1 to 4 of the outer block. ReadAndCreate scans ahead for a nested key to choose the
 * subclass, rewinds, then reads the whole item into it. Each subclass uses a per-instance _rwself
 * flag to switch its ReadKey and Write between the outer block, which the base class handles, and
 * its own nested block.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.config
{
    public class Reward : RakshaItem, DerivedRakshaItem
    {


        [DefaultValue("")]
        public string Id = "";
        /// <summary>
        /// Weighting and quantity start at 1, and Write omits them while they still equal 1, so an
        /// item read back with no key 2 or 3 gets 1.
        /// </summary>
        [DefaultValue(1f)]
        public float Weighting = 1f;
        [DefaultValue(1)]
        public int quantity = 1;
        [DefaultValue("")]
        public string chest_id = "";
        public Reward()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    Id = _input.ReadString();
                    break;
                case 2:
                    Weighting = _input.ReadFloat();
                    break;
                case 3:
                    quantity = _input.ReadIntZ();
                    break;
                case 4:
                    chest_id = _input.ReadString();
                    break;
                case 10:
                    _input.ReadObject(this);
                    break;
                case 11:
                    _input.ReadObject(this);
                    break;
                case 12:
                    _input.ReadObject(this);
                    break;
                case 13:
                    _input.ReadObject(this);
                    break;
                case 14:
                    _input.ReadObject(this);
                    break;
                case 15:
                    _input.ReadObject(this);
                    break;
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Builds the matching Reward subclass from a stream positioned at one item's fields, then
        /// reads the item into it. Example: for fields 1, 2 and 13, the scan reaches 13 and picks
        /// StatReward; the checkpoint is then restored and ReadObject reads keys 1, 2 and 13 again
        /// into that instance.
        /// </summary>
        public static Reward ReadAndCreate(ProtoInput _input)
        {
            // The checkpoint lets the scan below consume headers and skip values without losing
            // them; RestoreCheckpoint later rewinds so the full read starts at the first field.
            ProtoInput.CheckpointItem _chk = _input.StartCheckPoint();
            Reward _ret = null;
            while (_ret == null)
            {
                int _key = _input.ReadFieldHeader();
                // A header of 0 ends the scan, so an item without any of keys 10 to 15 stops here
                // with _ret still null.
                if (_key == 0) break;
                switch (_key)
                {
                    case 10:
                        _ret = new CurrencyReward();
                        break;
                    case 11:
                        _ret = new DroneReward();
                        break;
                    case 12:
                        _ret = new SkinReward();
                        break;
                    case 13:
                        _ret = new StatReward();
                        break;
                    case 14:
                        _ret = new PlayerBuffReward();
                        break;
                    case 15:
                        _ret = new SubscriptionReward();
                        break;
                    // Keys 1 to 4 and unknown keys are skipped during the scan, because only the
                    // nested key decides the type.
                    default:
                        _input.Skip();
                        break;
                }
            }

            // When no nested key is found, the item becomes a plain Reward holding only the shared
            // fields.
            if (_ret == null)
                _ret = new Reward();
            _input.RestoreCheckpoint(_chk);
            _input.ReadObject(_ret);
            return _ret;
        }

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(Id))
            {
                _output.Write(1, Id);
            }

            if (Weighting != 1f)
            {
                _output.Write(2, Weighting);
            }

            if (quantity != 1)
            {
                _output.WriteZ(3, quantity);
            }

            if (!string.IsNullOrEmpty(chest_id))
            {
                _output.Write(4, chest_id);
            }

        }
    }


    /// <summary>
    /// Adds a Resource and a level-scaling flag, stored under key 10 as a nested block whose own
    /// keys restart at 1.
    /// </summary>
    public class CurrencyReward : Reward
    {


        [DefaultValue(null)]
        public Resource Currency;
        [DefaultValue(false)]
        public bool ScalesWithPlayerLevel;
        public CurrencyReward()
        {
        }

        /// <summary>
        /// Marks that the current ReadKey or Write call is inside this class's nested block; it is
        /// set around the nested ReadObject or Write and cleared afterwards. Because the flag lives
        /// on the instance, one object must not be read or written by two callers at once.
        /// </summary>
        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            // Inside the nested block, keys 1 and 2 belong to this class, not to the base Id and
            // Weighting that use the same numbers in the outer block.
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        Currency = (Resource)_input.ReadObject(typeof(Resource));
                        break;
                    case 2:
                        ScalesWithPlayerLevel = _input.ReadBool();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                // Key 10 opens the nested block: ReadObject on this same instance calls back into
                // ReadKey with the inner keys, and the set flag routes them to the branch above.
                if (_key == 10)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    // Outer keys 1 to 4 go to Reward, so the base class fills the shared fields.
                    base.ReadKey(_key, _input);
                }
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            // The outer call writes the shared fields first, then writes this same object under
            // key 10. That nested Write re-enters with _rwself true and emits only Currency and
            // the flag.
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(10, this, true);
                _rwself = false;
            }
            else
            {
                // A null Currency is left out, and reading a block without key 1 leaves it null,
                // which matches DefaultValue(null).
                if (Currency != null)
                {
                    _output.Write(1, Currency, true);
                }

                if (ScalesWithPlayerLevel)
                {
                    _output.Write(2, ScalesWithPlayerLevel);
                }

            }
        }
    }


    /// <summary>
    /// Uses the same two-level layout as CurrencyReward, with a nested block under key 11 that
    /// holds only the drone id; Drone resolves that id through GameConfig on each access.
    /// </summary>
    public class DroneReward : Reward
    {


        [DefaultValue("")]
        public string Drone_id = "";
        public DroneTemplate Drone
        {
            get { return GetDb<GameConfig>().GetDroneDatabaseById(Drone_id); }
        }
        public DroneReward()
        {
        }

        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        Drone_id = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 11)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    base.ReadKey(_key, _input);
                }
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(11, this, true);
                _rwself = false;
            }
            else
            {
                if (!string.IsNullOrEmpty(Drone_id))
                {
                    _output.Write(1, Drone_id);
                }

            }
        }
    }


    /// <summary>
    /// The nested block under key 12 holds the skin id; Skin looks it up in GameConfig each time it
    /// is read.
    /// </summary>
    public class SkinReward : Reward
    {


        [DefaultValue("")]
        public string Skin_id = "";
        public SkinConfig Skin
        {
            get { return GetDb<GameConfig>().GetSkinConfigById(Skin_id); }
        }
        public SkinReward()
        {
        }

        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        Skin_id = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 12)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    base.ReadKey(_key, _input);
                }
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(12, this, true);
                _rwself = false;
            }
            else
            {
                if (!string.IsNullOrEmpty(Skin_id))
                {
                    _output.Write(1, Skin_id);
                }

            }
        }
    }


    /// <summary>
    /// The nested block under key 13 holds the stat, how it is awarded, and a 64-bit amount read
    /// with ReadLongZ and written with WriteZ.
    /// </summary>
    public class StatReward : Reward
    {


        /// <summary>
        /// stat starts at StatType.None and Write skips exactly that value, so an absent key 1
        /// reads back as None.
        /// </summary>
        [DefaultValue(StatType.None)]
        public StatType stat = StatType.None;
        [DefaultValue(StatAwardType.Set)]
        public StatAwardType awardType;
        [DefaultValue(0L)]
        public long amount;
        public StatReward()
        {
        }

        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        stat = (StatType)_input.ReadInt();
                        break;
                    case 2:
                        awardType = (StatAwardType)_input.ReadInt();
                        break;
                    case 3:
                        amount = _input.ReadLongZ();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 13)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    base.ReadKey(_key, _input);
                }
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(13, this, true);
                _rwself = false;
            }
            else
            {
                if (stat != StatType.None)
                {
                    _output.Write(1, (int)stat);
                }

                // awardType is compared with 0, the value a new instance holds, so that value is
                // never written and is what an absent key 2 restores.
                if (awardType != 0)
                {
                    _output.Write(2, (int)awardType);
                }

                if (amount != 0L)
                {
                    _output.WriteZ(3, amount);
                }

            }
        }
    }


    /// <summary>
    /// The nested block under key 14 holds the id of a PlayerBuffTemplate, which is resolved
    /// through GameConfig when PlayerBuff is read.
    /// </summary>
    public class PlayerBuffReward : Reward
    {


        [DefaultValue("")]
        public string PlayerBuff_id = "";
        public PlayerBuffTemplate PlayerBuff
        {
            get { return GetDb<GameConfig>().GetPlayerBuffTemplateById(PlayerBuff_id); }
        }
        public PlayerBuffReward()
        {
        }

        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        PlayerBuff_id = _input.ReadString();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 14)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    base.ReadKey(_key, _input);
                }
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(14, this, true);
                _rwself = false;
            }
            else
            {
                if (!string.IsNullOrEmpty(PlayerBuff_id))
                {
                    _output.Write(1, PlayerBuff_id);
                }

            }
        }
    }


    /// <summary>
    /// The nested block under key 15 holds a subscription config id, an order id, and start and
    /// expiry timestamps as 64-bit values; a timestamp of 0 is not written.
    /// </summary>
    public class SubscriptionReward : Reward
    {


        [DefaultValue("")]
        public string subscriptionConfig_id = "";
        [DefaultValue("")]
        public string orderId = "";
        [DefaultValue(0L)]
        public long subscriptionStartTimestamp;
        [DefaultValue(0L)]
        public long subscriptionExpiryTimestamp;
        public SubscriptionConfig subscriptionConfig
        {
            get { return GetDb<GameConfig>().GetSubscriptionConfigById(subscriptionConfig_id); }
        }
        public SubscriptionReward()
        {
        }

        bool _rwself = false;
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        subscriptionConfig_id = _input.ReadString();
                        break;
                    case 2:
                        orderId = _input.ReadString();
                        break;
                    case 3:
                        subscriptionStartTimestamp = _input.ReadLongZ();
                        break;
                    case 4:
                        subscriptionExpiryTimestamp = _input.ReadLongZ();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                // As in the other subclasses, this class's own key switches into the nested block
                // and every other outer key is handled by Reward.
                if (_key == 15)
                {
                    _rwself = true;
                    _input.ReadObject(this);
                    _rwself = false;
                }
                else
                {
                    base.ReadKey(_key, _input);
                }
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                // The base fields are written before key 15, so ReadAndCreate skips past them
                // before it reaches the key that picks this class.
                base.Write(_output);
                _rwself = true;
                _output.Write(15, this, true);
                _rwself = false;
            }
            else
            {
                if (!string.IsNullOrEmpty(subscriptionConfig_id))
                {
                    _output.Write(1, subscriptionConfig_id);
                }

                if (!string.IsNullOrEmpty(orderId))
                {
                    _output.Write(2, orderId);
                }

                if (subscriptionStartTimestamp != 0L)
                {
                    _output.WriteZ(3, subscriptionStartTimestamp);
                }

                if (subscriptionExpiryTimestamp != 0L)
                {
                    _output.WriteZ(4, subscriptionExpiryTimestamp);
                }

            }
        }
    }


}
