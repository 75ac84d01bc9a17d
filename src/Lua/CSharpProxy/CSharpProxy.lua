-- The tables the C# side calls: MainProxy and BattleProxy (as interfaces), DataProxy (functions).
return {
    MainProxy = require 'CSharpProxy.MainProxy',
    BattleProxy = require 'CSharpProxy.BattleProxy',
    DataProxy = require 'CSharpProxy.DataProxy',
}
