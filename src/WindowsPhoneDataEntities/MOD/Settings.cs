/*
 * Bindable settings model carrying the single flag ENABLETHIRDSSO.
 */
using TALRORO.WindowsPhoneDataEntities.MOD;

namespace TALRORO.WindowsPhoneDataEntities.MOD
{
    public class Settings:BindableBase
    { 
        public bool ENABLETHIRDSSO { get; set; }
    }
}
