using System.ComponentModel;

namespace Dalririo.Ponto.Rep.Connection.Enum
{
    /// <summary>
    /// Actions sent to the clock; the description is the device endpoint.
    /// </summary>
    public enum AcaoConexao
    {
        [Description("login")]
        Login,
        /// <summary>
        /// The login opens the session: RepControlIdFace sends it without one.
        /// </summary>
        [Description("login")]
        Inicializar = Login,
        [Description("session_is_valid")]
        SessaoValida,
        [Description("load_objects")]
        RetornarObjetos,
        [Description("create_objects")]
        CadastrarObjetos,
        [Description("modify_objects")]
        AlterarObjetos,
        [Description("destroy_objects")]
        DeletarObjetos,
        [Description("user_set_image_list")]
        CadastrarFace,
        [Description("modify_objects")]
        ModificarObjetos,
        [Description("get_afd")]
        BuscarAFD,
        [Description("set_system_time")]
        AlterarDataHora,
        [Description("system_information")]
        InformacoesSistema
    }
}
