-- BaseClass(): a class table whose New() builds an instance and runs its __init.
function BaseClass()
    local class = {}
    class.__index = class
    class.New = function(...)
        local obj = setmetatable({}, class)
        if class.__init then
            class.__init(obj, ...)
        end
        return obj
    end
    return class
end

-- Writes a line to the Unity log.
function Log(...)
    local parts = {}
    for i = 1, select('#', ...) do
        parts[#parts + 1] = tostring(select(i, ...))
    end
    CS.UnityEngine.Debug.Log('[Lua] ' .. table.concat(parts, ' '))
end
