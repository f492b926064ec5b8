/*
 * Describes one drone entry: an id, a Template string and a list of UpgradeItem entries under keys
 * 1 to 3. ReadKey skips unknown keys, and Write leaves out empty strings.
 */
using raksha;


using System.ComponentModel;

namespace com.torvinex.pangolin.model
{
    public class DroneProfileTO : ProtoItem
    {

        [DefaultValue("")]
        public string id = "";
        [DefaultValue("")]
        public string Template = "";
        public UpgradeItem[] Upgrades = new UpgradeItem[] {};
        public DroneProfileTO()
        {
        }

        protected override void ReadKey(int _key, ProtoInput _input)
        {
            switch (_key)
            {

                case 1:
                    id = _input.ReadString();
                    break;
                case 2:
                    Template = _input.ReadString();
                    break;
                case 3:
                    {
                        Upgrades = (UpgradeItem[])_input.ReadObjects(typeof(UpgradeItem));
                        break;
                    }
                default:
                    _input.Skip();
                    break;
            }
        }

        

        public override void Write(ProtoOutput _output)
        {
            if (!string.IsNullOrEmpty(id))
            {
                _output.Write(1, id);
            }

            if (!string.IsNullOrEmpty(Template))
            {
                _output.Write(2, Template);
            }

            // Written whenever it is not null, even when empty; a null list is left out and reads
            // back as the empty array from the initializer.
            if (Upgrades != null)
            {
                _output.Write(3, Upgrades);
            }

        }
    }


}
