using UnityEngine;

namespace Platform
{
    /// <summary>
    /// instancia do input de cada controle conectado
    /// </summary>
	public abstract class MasterInput
	{
        /// <summary>
        /// verifica se o botao direito esta pressionando
        /// </summary>
        /// <param name="aInput"></param>
        /// <returns></returns>
		public abstract bool RightPressed(ref IPlatformInput aInput);

        /// <summary>
        /// verifica se o botao direito foi pressionado
        /// </summary>
        /// <param name="aInput"></param>
        /// <returns></returns>
        public abstract bool RightDown(ref IPlatformInput aInput);
        /// <summary>
        /// The other directions and buttons follow the same pair convention as RightPressed and
        /// RightDown; the input is passed by ref, so an implementation may replace it.
        /// </summary>
        public abstract bool LeftPressed(ref IPlatformInput aInput);
        public abstract bool LeftDown(ref IPlatformInput aInput);
        public abstract bool UpPressed(ref IPlatformInput aInput);
        public abstract bool UpDown(ref IPlatformInput aInput);
        public abstract bool DownPressed(ref IPlatformInput aInput);
        public abstract bool DownDown(ref IPlatformInput aInput);
        public abstract bool PunchPressed(ref IPlatformInput aInput);
        public abstract bool PunchDown(ref IPlatformInput aInput);
        public abstract bool KickPressed(ref IPlatformInput aInput);
        public abstract bool KickDown(ref IPlatformInput aInput);
        public abstract bool JumpPressed(ref IPlatformInput aInput);
        public abstract bool JumpDown(ref IPlatformInput aInput);
        public abstract bool SpecialPressed(ref IPlatformInput aInput);
        public abstract bool SpecialDown(ref IPlatformInput aInput);

        /// <summary>
        /// compatibiliza o botao do controle com os inputs verificados dentro do menu
        /// </summary>
        /// <param name="aInput"></param>
        /// <returns></returns>
        public abstract bool GUIActionPress(ref IPlatformInput aInput);
        /// <summary>
        /// Held and Release complete the menu action's press cycle, as the Back trio does for the
        /// back button.
        /// </summary>
        public abstract bool GUIActionHeld(ref IPlatformInput aInput);
        public abstract bool GUIActionRelease(ref IPlatformInput aInput);
        public abstract bool GUIBackPress(ref IPlatformInput aInput);
        public abstract bool GUIBackHeld(ref IPlatformInput aInput);
        public abstract bool GUIBackRelease(ref IPlatformInput aInput);
        public abstract bool StartPress(ref IPlatformInput aInput);

        /// <summary>
        /// Atualiza os botoes pressionados
        /// </summary>
        /// <returns></returns>
        public abstract void UpdatePressingInputs();

        /// <summary>
        /// Switches generation of shared key input events on or off for this controller.
        /// </summary>
        public abstract void GenerateCommonKeyInputEvents(bool aEnabled);
    }
}
