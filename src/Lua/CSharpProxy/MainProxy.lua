-- IMainProxy: application events from the C# side.
local MainProxy = { paused = false }

function MainProxy:OnApplicationPause(paused)
    self.paused = paused
    Log('OnApplicationPause', paused)
end

return MainProxy
