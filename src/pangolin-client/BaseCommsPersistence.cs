/*
 * Stores a persisted record that can be one of several types: common fields (id, config versions,
 * analytics data, client time) sit under keys 1 to 5, and each subclass nests its own fields as
 * one embedded object under its own key from 8 to 13. ReadAndCreate looks ahead for that key to
 * pick the concrete class, rewinds, then reads the whole record into it. Each subclass toggles a
 * private _rwself flag so the same ReadKey and Write serve both the outer level, which defers to
 * the base, and the nested level holding its own fields. The key numbers in ReadAndCreate must
 * match those each subclass reads and writes.
 */
using System;


using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.commands
{
    /// <summary>
    /// Used as is when a record carries no subtype key; ReadAndCreate then falls back to this
    /// class.
    /// </summary>
    public class BaseCommsPersistence : RakshaItem, DerivedRakshaItem
    {


        [DefaultValue(0L)]
        public Int64 id;
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.AnalyticsDataTO analyticsData;
        /// <summary>
        /// Read with ReadLongZ and written with WriteZ, the same pair used for id, so both
        /// directions agree on the encoding.
        /// </summary>
        [DefaultValue(0L)]
        public Int64 clientUtcTimeMs;
        [DefaultValue("")]
        public string gameConfigVersion = "";
        [DefaultValue("")]
        public string langConfigVersion = "";
        public BaseCommsPersistence()
        {
        }

        public BaseCommsPersistence(RakshaRoot root) : base(root)
        {
        }
        /// <summary>
        /// Maps keys 1 to 5 to the common fields. Keys 8 to 13 each mark a subclass payload; when
        /// the base class itself meets one, it consumes the nested object by reading it into this
        /// same instance, whose ReadKey then sees the inner keys. Any other key is skipped.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadLongZ();
                    break;
                case 2:
                    gameConfigVersion = _input.ReadString();
                    break;
                case 3:
                    langConfigVersion = _input.ReadString();
                    break;
                case 4:
                    analyticsData = (com.torvinex.pangolin.model.AnalyticsDataTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.AnalyticsDataTO));
                    break;
                case 5:
                    clientUtcTimeMs = _input.ReadLongZ();
                    break;
                case 8:
                    _input.ReadObject(this);
                    break;
                
                case 9:
                    _input.ReadObject(this);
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
                
                default:
                    _input.Skip();
                    break;
            }
        }

        

        /// <summary>
        /// Scans field headers from a checkpoint until it meets a subtype key or a header of 0,
        /// skipping every other field. Example: keys 1, 5, 9 in that order skip id and time, then
        /// key 9 creates a PersistedConsumeRewards. The stream is then rewound so the chosen object
        /// reads every field, including those skipped during the scan. With no subtype key the
        /// result is a plain BaseCommsPersistence.
        /// </summary>
        public static new BaseCommsPersistence ReadAndCreate(ProtoInput _input)
        {
            ProtoInput.CheckpointItem _chk = _input.StartCheckPoint();
            BaseCommsPersistence _ret = null;
            // The loop ends as soon as a concrete type is chosen; the subtype field's body is not
            // consumed here because the checkpoint is restored afterwards.
            while (_ret == null)
            {
                int _key = _input.ReadFieldHeader();
                // A header of 0 ends the scan with no subtype found.
                if (_key == 0) break;
                switch (_key)
                {
                    case 8:
                        _ret = new PersistedUpdateProfileAudit();
                        break;
                    
                    case 9:
                        _ret = new PersistedConsumeRewards();
                        break;
                    
                    case 10:
                        _ret = new PersistedUpdateLeagueRoom();
                        break;
                    
                    case 11:
                        _ret = new PersistedCompleteRestoreAudit();
                        break;
                    
                    case 12:
                        _ret = new PersistedStartEventMission();
                        break;
                    case 13:
                        _ret = new PersistedCompleteEventMission();
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            
            if (_ret == null)
                _ret = new BaseCommsPersistence();
            // Rewinding is required: the scan has already consumed the headers and values it
            // looked at, and ReadObject must start again from the first field.
            _input.RestoreCheckpoint(_chk);
            _input.ReadObject(_ret);
            return _ret;
        }

        /// <summary>
        /// Writes only non-default common fields: zero numbers, empty strings and a null
        /// analyticsData are left out, and a reader then keeps the field initializers' defaults.
        /// Each subclass calls this first and then appends its nested block.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (id != 0)
            {
                _output.WriteZ(1, id);
            }

            if (!string.IsNullOrEmpty(gameConfigVersion))
            {
                _output.Write(2, gameConfigVersion);
            }

            if (!string.IsNullOrEmpty(langConfigVersion))
            {
                _output.Write(3, langConfigVersion);
            }

            if (analyticsData != null)
            {
                _output.Write(4, analyticsData, true);
            }

            if (clientUtcTimeMs != 0)
            {
                _output.WriteZ(5, clientUtcTimeMs);
            }


        }
    }



    /// <summary>
    /// Its own fields travel nested under key 13; inside that block keys 1 to 3 are local numbers
    /// and do not clash with the base's keys 1 to 5.
    /// </summary>
    public class PersistedCompleteEventMission : BaseCommsPersistence
    {


        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO userProfile;
        [DefaultValue("")]
        public string eventId = "";
        [DefaultValue("")]
        public string missionId = "";
        public PersistedCompleteEventMission()
        {
        }

        public PersistedCompleteEventMission(RakshaRoot root) : base(root)
        {
        }
        /// <summary>
        /// False while handling the outer record and true only while the nested block is being read
        /// or written; both methods reset it afterwards so the next call starts at the outer level.
        /// </summary>
        bool _rwself = false;
        /// <summary>
        /// At the outer level, key 13 switches to the nested level and reads the embedded object
        /// into this instance, which calls back here with the flag set; other outer keys go to the
        /// base. At the nested level the inner keys fill eventId, missionId and userProfile.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        eventId = _input.ReadString();
                        break;
                    case 2:
                        missionId = _input.ReadString();
                        break;
                    case 3:
                        userProfile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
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

        
        /// <summary>
        /// The outer call writes the common fields through the base, then writes itself as a nested
        /// object under key 13; that nested write re-enters this method with _rwself true and emits
        /// only the inner fields. Empty strings and a null profile are left out inside the block.
        /// </summary>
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
                if (!string.IsNullOrEmpty(eventId))
                {
                    _output.Write(1, eventId);
                }

                if (!string.IsNullOrEmpty(missionId))
                {
                    _output.Write(2, missionId);
                }

                if (userProfile != null)
                {
                    _output.Write(3, userProfile, true);
                }

            }
        }
    }



    /// <summary>
    /// Has no fields of its own; the empty block under key 11 still marks the record's type so
    /// ReadAndCreate can build this class.
    /// </summary>
    public class PersistedCompleteRestoreAudit : BaseCommsPersistence
    {

        public PersistedCompleteRestoreAudit()
        {
        }

        public PersistedCompleteRestoreAudit(RakshaRoot root) : base(root)
        {
        }
        bool _rwself = false;
        /// <summary>
        /// The nested level recognises no keys, so every inner field is skipped.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {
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

        
        /// <summary>
        /// The nested write emits nothing, but the outer call still writes key 11 so the type
        /// survives a round trip.
        /// </summary>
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
            {}
        }
    }



    /// <summary>
    /// Nested under key 9; holds the rewards list and an optional backup profile.
    /// </summary>
    public class PersistedConsumeRewards : BaseCommsPersistence
    {

        /// <summary>
        /// Starts as an empty array rather than null, so it is written even when no rewards were
        /// set, and stays empty when key 2 is absent on read.
        /// </summary>
        public com.torvinex.pangolin.config.Reward[] rewards = new com.torvinex.pangolin.config.Reward[] {};
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO backupProfile;
        public PersistedConsumeRewards()
        {
        }

        public PersistedConsumeRewards(RakshaRoot root) : base(root)
        {
        }
        bool _rwself = false;
        /// <summary>
        /// Outer key 9 switches to the nested level. There, inner key 2 reads the rewards array,
        /// building each element through Reward.ReadAndCreate, and inner key 3 is the backup
        /// profile; inner key 1 is not read and falls to Skip.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {
                    case 2:
                        {
                            rewards = (com.torvinex.pangolin.config.Reward[])_input.ReadObjects(typeof(com.torvinex.pangolin.config.Reward), com.torvinex.pangolin.config.Reward.ReadAndCreate);
                            break;
                        }
                    case 3:
                        backupProfile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 9)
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

        
        /// <summary>
        /// Same two-level write as the other subclasses, using key 9; rewards is left out only when
        /// null.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(9, this, true);
                _rwself = false;
            }
            else
            {
                if (rewards != null)
                {
                    _output.Write(2, rewards);
                }

                if (backupProfile != null)
                {
                    _output.Write(3, backupProfile, true);
                }

            }
        }
    }



    /// <summary>
    /// Nested under key 12; carries only the event and mission identifiers, unlike the completion
    /// record, which also carries a profile.
    /// </summary>
    public class PersistedStartEventMission : BaseCommsPersistence
    {


        [DefaultValue("")]
        public string eventId = "";
        [DefaultValue("")]
        public string missionId = "";
        public PersistedStartEventMission()
        {
        }

        public PersistedStartEventMission(RakshaRoot root) : base(root)
        {
        }
        bool _rwself = false;
        /// <summary>
        /// Outer key 12 enters the nested level; inside it keys 1 and 2 set the identifiers and
        /// anything else is skipped.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        eventId = _input.ReadString();
                        break;
                    case 2:
                        missionId = _input.ReadString();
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

        
        /// <summary>
        /// Empty identifiers are left out of the nested block and read back as empty strings.
        /// </summary>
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
                if (!string.IsNullOrEmpty(eventId))
                {
                    _output.Write(1, eventId);
                }

                if (!string.IsNullOrEmpty(missionId))
                {
                    _output.Write(2, missionId);
                }

            }
        }
    }



    /// <summary>
    /// Nested under key 10; holds a requested tier, a promotion flag and a profile.
    /// </summary>
    public class PersistedUpdateLeagueRoom : BaseCommsPersistence
    {


        [DefaultValue("")]
        public string wantedTier = "";
        [DefaultValue(false)]
        public bool beingPromoted;
        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO profile;
        public PersistedUpdateLeagueRoom()
        {
        }

        public PersistedUpdateLeagueRoom(RakshaRoot root) : base(root)
        {
        }
        bool _rwself = false;
        /// <summary>
        /// Outer key 10 enters the nested level, where inner key 2 is read with ReadBool into
        /// beingPromoted.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {

                    case 1:
                        wantedTier = _input.ReadString();
                        break;
                    case 2:
                        beingPromoted = _input.ReadBool();
                        break;
                    case 3:
                        profile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 10)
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

        
        /// <summary>
        /// beingPromoted is written only when true, so false is conveyed by its absence and the
        /// reader's false default.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(10, this, true);
                _rwself = false;
            }
            else
            {
                if (!string.IsNullOrEmpty(wantedTier))
                {
                    _output.Write(1, wantedTier);
                }

                if (beingPromoted)
                {
                    _output.Write(2, beingPromoted);
                }

                if (profile != null)
                {
                    _output.Write(3, profile, true);
                }

            }
        }
    }



    /// <summary>
    /// Nested under key 8, with a single profile at inner key 1.
    /// </summary>
    public class PersistedUpdateProfileAudit : BaseCommsPersistence
    {

        [DefaultValue(null)]
        public com.torvinex.pangolin.model.UserProfileTO profile;
        public PersistedUpdateProfileAudit()
        {
        }

        public PersistedUpdateProfileAudit(RakshaRoot root) : base(root)
        {
        }
        bool _rwself = false;
        /// <summary>
        /// Outer key 8 switches to the nested level, where only inner key 1 is recognised.
        /// </summary>
        protected override void ReadKey(int _key, ProtoInput _input)
        {
            if (_rwself)
            {
                switch (_key)
                {
                    case 1:
                        profile = (com.torvinex.pangolin.model.UserProfileTO)_input.ReadObject(typeof(com.torvinex.pangolin.model.UserProfileTO));
                        break;
                    default:
                        _input.Skip();
                        break;
                }
            }
            else
            {
                if (_key == 8)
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

        
        /// <summary>
        /// With a null profile the nested block under key 8 is still written, just empty, so the
        /// record's type is kept.
        /// </summary>
        public override void Write(ProtoOutput _output)
        {
            if (!_rwself)
            {
                base.Write(_output);
                _rwself = true;
                _output.Write(8, this, true);
                _rwself = false;
            }
            else
            {
                if (profile != null)
                {
                    _output.Write(1, profile, true);
                }

            }
        }
    }


}
