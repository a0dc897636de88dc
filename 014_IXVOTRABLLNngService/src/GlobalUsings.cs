global using Xmas12.Message.NNG.CommMsg;
