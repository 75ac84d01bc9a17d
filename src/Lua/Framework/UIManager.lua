-- Keeps the windows that are open, by name and layer.
WindowLayer = ConstClass('WindowLayer', {
    Top = 2,
})

UIManager = { opened = {} }

function UIManager:OpenWindow(name, data, layer)
    Log('OpenWindow', name, layer)
    self.opened[name] = { data = data, layer = layer }
end
