// Stands in for the Ixtador.Spirit.ClinicInformation.Interface library: the instrument's clinic
// objects that a connected program reaches. Its exported types are the remote types handed to
// the hardware, so it lives in the assembly of the instrument stand-in.
namespace Ixtador.Spirit.ClinicInformation.Interface
{
    public interface IInstrument
    {
        /// <summary>
        /// Deletes the folders of sound files of the named word lists.
        /// </summary>
        void DeleteSoundFileFolders(string[] names);
    }

    public interface INotify
    {
        /// <summary>
        /// Tells the instrument that its configuration files were replaced.
        /// </summary>
        void NotifyConfigurationUpdated();
    }
}
