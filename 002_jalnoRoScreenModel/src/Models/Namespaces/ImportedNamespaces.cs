// Namespaces that first-commit files import (JalnoRoSign.cs, MainHttpMethod partials) but that hold no type of their own.

namespace jalnoRo.ScreenModel.GlobalConfigs
{
}

namespace jalnoRo.ScreenModel.Models.Events
{
}

namespace jalnoRo.ScreenModel.Models.DbModels
{
}

namespace jalnoRo.ScreenModel.Models.Screen
{
}

namespace jalnoRo.ScreenModel.Models.Screen.IControlConfig
{
}

namespace jalnoRo.ScreenModel.IManger
{
}
