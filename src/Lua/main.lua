-- The Lua main: loads the framework, the globals the C# side reads and the proxies it calls.
require 'Framework.Common.BaseClass'
require 'Framework.Common.DataClass'
require 'Framework.Common.ConstClass'
Config = require 'Global.Config'
SystemConfig = require 'Global.SystemConfig'
LangUtil = require 'Config.LangUtil'
require 'Framework.LogicManager'
require 'Framework.UIManager'
CSharpProxy = require 'CSharpProxy.CSharpProxy'

Log('Lua main started')
