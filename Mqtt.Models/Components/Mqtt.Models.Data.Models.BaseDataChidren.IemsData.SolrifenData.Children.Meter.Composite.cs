/*
 * Member-less section types. JSON bound to them keeps no content, and serializing them gives empty
 * objects.
 */
namespace Mqtt.Models.Components
{
    public class Rtu
    {
    }

    public class Plcc
    {
    }

    public class Plcc_Custom
    {
    }

    public class Rf_A
    {
    }

    public class Rf_B
    {
    }

    public class Rs485_Dlms
    {
    }

    public class Modbus_Rtu
    {
    }

    public class Modbus_Tcp
    {
    }
}
